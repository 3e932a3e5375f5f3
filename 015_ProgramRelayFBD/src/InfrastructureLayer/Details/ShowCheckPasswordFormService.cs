/*
 * Shows the modal enter-password dialog over the given parent and returns the string it produces.
 */
using System.Windows.Forms;
using ProgramRelayFBD.ApplicationLayer.ST;

namespace ProgramRelayFBD.InfrastructureLayer.Details;

public sealed class ShowCheckPasswordFormService : IShowCheckPasswordFormService
{
    public string ShowDialog(IWin32Window parent) => ChangeValueForm.ShowEnterPasswordDialog(parent);
}
