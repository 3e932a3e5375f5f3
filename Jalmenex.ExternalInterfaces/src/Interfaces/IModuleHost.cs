using System;
using System.Drawing;
using System.Windows.Forms;
using Jalmenex.MessageBox;

namespace Jalmenex.ExternalInterfaces.Interfaces
{
    /// <summary>
    /// What the host offers to the modules that it loads.
    /// </summary>
    public interface IModuleHost
    {
        DialogResult ShowMessage(string text, MessageBoxButtons buttons, Image image, IWin32Window owner = null,
            IHyperLinkProcessor hyperLinkProcessor = null, string footer = null);

        void ShowNotification(string title, string message, Image image);

        void ShowErrorMessageWithDetails(Exception exception, IWin32Window owner);
    }
}
