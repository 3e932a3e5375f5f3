/*
 * Shows a dialog modally over an owner and returns the WinForms DialogResult.
 */
using System.Windows.Forms;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    public interface IShowDialog
    {
        DialogResult ShowDialog(IWin32Window owner);
    }
}
