/*
 * Opens the device settings window. Each Execute creates a new settings view and passes it to the
 * main form's presenter, along with the main form and a progress form tied to both. The view is
 * disposed when the call returns.
 */
using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.PresentationLayer;

namespace ProgramRelayFBD.InfrastructureLayer.Details.DeviceSettings
{
    public sealed class ShowDeviceSettingsCommand : ICommand
    {
        private readonly IFormView _mainForm;

        public ShowDeviceSettingsCommand(IFormView mainForm)
        {
            _mainForm = mainForm;
        }

        public void Execute()
        {
            using var view = new DeviceSettingsView();
            _mainForm.Presenter.ShowDeviceSettings(view, _mainForm, new ShowProgressForm(_mainForm, view));
        }
    }
}
