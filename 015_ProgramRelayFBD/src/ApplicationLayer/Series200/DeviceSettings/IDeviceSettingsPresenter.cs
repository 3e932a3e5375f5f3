/*
 * Declares a pair of calls that disable and enable a read button.
 */
namespace ProgramRelayFBD.ApplicationLayer.Series200.DeviceSettings
{
    public interface IDeviceSettingsPresenter
    {
        void DisableReadButton();
        void EnableReadButton();
    }
}
