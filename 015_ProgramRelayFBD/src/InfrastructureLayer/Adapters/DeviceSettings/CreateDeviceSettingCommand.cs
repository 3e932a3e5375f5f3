/*
 * Rebuilds the project settings repository from what the main form currently holds, then opens a
 * device settings presenter to create default components. Execute takes the device description
 * from the form's presenter and clears the repository. It then adds each model info that the
 * builder makes from that description, the form's device and the current project document. Only
 * after that does it create, use and dispose the presenter.
 */
using Jalmenex.ExternalInterfaces;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.Interfaces;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Factories;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.DeviceSettings
{
    public sealed class CreateDeviceSettingCommand : ICommand
    {
		private readonly IFormView _mainForm;
		private readonly IDeviceSettingsPresenterFactory _deviceSettingsPresenterFactory;
		private readonly IProjectSettingsModelRepository _projectSettingsModelRepo;
		private readonly IShowProgressForm _showProgressForm;
		private readonly IModbusParameterCommunication _modbusParameterCommunication;

		public CreateDeviceSettingCommand(IFormView mainForm, IDeviceSettingsPresenterFactory deviceSettingsPresenterFactory, 
            IProjectSettingsModelRepository projectSettingsModelRepository, IShowProgressForm showProgressForm,
			IModbusParameterCommunication modbusParameterCommunication)
		{
			_mainForm = mainForm;
			_deviceSettingsPresenterFactory = deviceSettingsPresenterFactory;
			_projectSettingsModelRepo = projectSettingsModelRepository;
			_showProgressForm = showProgressForm;
			_modbusParameterCommunication = modbusParameterCommunication;
		}

		public void Execute()
		{
			var deviceDescription = _mainForm.Presenter.GetDeviceDescription();
			// Clearing first means the repository ends up holding only the model infos added
			// below, not entries left from an earlier run.
			_projectSettingsModelRepo.Clear();
			// The device description drives the whole builder; only the date-time step takes the
			// form's device and only the containers step takes the project document.
			var modelInfoCollection = new ModelInfoCollectionBuilder(deviceDescription).AddScreenModel().AddDataTimeModel(_mainForm.Device)
                .AddAlgorithmPropertiesModel().AddContainersVer2DeviceModel(_mainForm.GetProjectDocument()).Build();
            foreach (var modelInfo in modelInfoCollection)
                _projectSettingsModelRepo.Add(modelInfo);

            // The using declaration disposes the presenter when Execute returns, right after
            // CreateDefaultComponents, so nothing keeps it beyond this call.
            using var presenter = _deviceSettingsPresenterFactory.Create(_mainForm, _showProgressForm, _modbusParameterCommunication);
			presenter.CreateDefaultComponents();
        }
    }
}
