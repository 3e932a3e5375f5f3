/*
 * Shows the application updates view over a given owner window.
 */
using System.Windows.Forms;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    public interface IShowApplicationUpdatesView
    {
        public void Show(IWin32Window owner);
    }
}
