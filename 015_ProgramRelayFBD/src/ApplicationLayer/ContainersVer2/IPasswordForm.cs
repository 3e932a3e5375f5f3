/*
 * A disposable password dialog that returns a DialogResult and exposes UserPassword as a get-only
 * string.
 */
using System;
using System.Windows.Forms;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2;

public interface IPasswordForm : IDisposable
{
    DialogResult ShowPasswordDialog(IWin32Window parent);
    string UserPassword { get; }
}
