/*
 * Shows the programming view as a dialog, passes the view to a callback, and returns the dialog
 * result.
 */
using System.Windows.Forms;
using Jalmenex.ExternalInterfaces.Interfaces;

namespace ProgramRelayFBD.ApplicationLayer
{
	public interface IShowProgrammingViewService
	{
		DialogResult ShowDialog(string text, string content, System.Action<IProgrammingView> showAction, IWin32Window owner);
	}
}
