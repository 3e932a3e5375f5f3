using System.Windows.Forms;
using Nevron.UI.WinForm.Docking;

namespace Jalmenex.ExternalInterfaces
{
    /// <summary>
    /// Main window of the host as the modules see it.
    /// </summary>
    public interface IMainFrameFacade
    {
        /// <summary>
        /// Docks the panel beside the document view, hidden at the bottom edge, and slides it out.
        /// </summary>
        void ShowDockPanelAsAutoHide(INDockingPanel panel, DockStyle style = DockStyle.Bottom);

        /// <summary>
        /// Puts the control in the panel in place of what the panel held.
        /// </summary>
        void SetContent(NDockingPanel panel, Control control);
    }
}
