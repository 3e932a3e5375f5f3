/*
 * User control showing one centred grey italic label, with NoSettings text by default.
 */
using System.Windows.Forms;

namespace ProgramRelayFBD.PresentationLayer
{
	public partial class NotSettingsView : UserControl
	{
		public NotSettingsView()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Overrides the label text set by InitializeComponent.
		/// </summary>
		internal NotSettingsView(string text) : this()
		{
			label1.Text = text;
		}
	}
}
