/*
 * Shows a save dialog and returns the chosen file name.
 */
using System.Windows.Forms;

namespace ProgramRelayFBD.ApplicationLayer
{
	public interface IShowSaveFileDialog
	{
		string Show(string title, string filter, int filterIndex, IWin32Window owner);
	}
}
