/*
 * Exposes the docking manager of a container.
 */
using Nevron.UI.WinForm.Docking;

namespace ProgramRelayFBD
{
    public interface IDockManagerContainer
    {
        NDockManager DockManager { get; }
    }
}
