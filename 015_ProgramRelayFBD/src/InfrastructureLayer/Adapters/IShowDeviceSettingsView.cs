/*
 * Shows device settings modally for a presenter; unlike IDeviceSetingsView, it takes no owner
 * window.
 */
using ProgramRelayFBD.InfrastructureLayer.Adapters.DeviceSettings;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    public interface IShowDeviceSettingsView
    {
        void ShowDialog(DeviceSettingsPresenter deviceSettingsPresenter);
    }
}
