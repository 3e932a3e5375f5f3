using Nevron.Diagram.WinForm;

namespace ProgramRelayFBD
{
	/// <summary>
	/// View of a scheme document on its tab.
	/// </summary>
	public partial class DrawingView : NDrawingView
	{
	}
}
