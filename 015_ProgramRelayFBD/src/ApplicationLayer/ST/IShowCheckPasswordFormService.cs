/*
 * Declares ShowDialog, which takes a parent window and returns a string.
 */
using System.Windows.Forms;

namespace ProgramRelayFBD.ApplicationLayer.ST;

public interface IShowCheckPasswordFormService
{
    string ShowDialog(IWin32Window parent);
}
