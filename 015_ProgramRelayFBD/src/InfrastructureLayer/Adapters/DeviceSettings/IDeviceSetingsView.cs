/*
 * Abstracts a device settings window that exposes its handle and is shown modally with a presenter
 * and an owner.
 */
using System.Windows.Forms;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.DeviceSettings
{
    public interface IDeviceSetingsView
    {
        IWin32Window Window { get; }

        void ShowDialog(DeviceSettingsPresenter presenter, IWin32Window owner);
    }
}
