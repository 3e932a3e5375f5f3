using System.Linq;
using Nevron.Diagram.WinForm;

namespace ProgramRelayFBD
{
	/// <summary>
	/// View of a scheme document on its tab.
	/// </summary>
	public partial class DrawingView : NDrawingView
	{
		/// <summary>
		/// Set when the scheme changed so that the simulation has to start over.
		/// </summary>
		public bool IsNeedResetSimulator { get; set; }

		/// <summary>
		/// Tool that draws the connectors between ports.
		/// </summary>
		public NTool ToolConnector => Controller.Tools.OfType<NCreateConnectorTool>().FirstOrDefault();

		/// <summary>
		/// Shows or hides the grid of the view.
		/// </summary>
		public static void ChangeGridView(bool visible, NDrawingView view)
		{
			view.Grid.Visible = visible;
			view.Refresh();
		}
	}
}
