/*
 * Two commands drive device settings from the main form. CreateDeviceSettingCommand clears the
 * project settings repository, refills it with the four models built from the form's device
 * description, device and project document, and then has a short-lived settings presenter create
 * its default components. ShowDeviceSettingsCommand only passes the form to its presenter's
 * ShowDeviceSettings.
 */
namespace ProgramRelayFBD.ApplicationLayer.Commands
{
    using Jalmenex.ExternalInterfaces;
    using Jalmenex.ProgrammableRelay;
    using ProgramRelayFBD.DomainLayer;
    using ProgramRelayFBD.Presenters;
    using ProgramRelayFBD.Presenters.Interfaces;

    public sealed class CreateDeviceSettingCommand : ICommand
    {
        private readonly IFormView _mainForm;

        private readonly IDeviceSettingsPresenterFactory _deviceSettingsPresenterFactory;

        private readonly IProjectSettingsModelRepository _projectSettingsModelRepo;

        public CreateDeviceSettingCommand(IFormView mainForm, IDeviceSettingsPresenterFactory deviceSettingsPresenterFactory, IProjectSettingsModelRepository projectSettingsModelRepository)
        {
            _mainForm = mainForm;
            _deviceSettingsPresenterFactory = deviceSettingsPresenterFactory;
            _projectSettingsModelRepo = projectSettingsModelRepository;
        }

        public void Execute()
        {
            DeviceDescription factoryInfo = _mainForm.Presenter.GetDeviceDescription();

            // Clearing first leaves the repository holding only the models added in the loop
            // below.
            _projectSettingsModelRepo.Clear();

            foreach (IModelInfo modelInfo in new ModelInfoCollectionBuilder(factoryInfo).AddScreenModel().AddDataTimeModel(_mainForm.Device).AddAlgorithmPropertiesModel().AddContainersVer2DeviceModel(_mainForm.GetProjectDocument()).Build())
            {
                _projectSettingsModelRepo.Add(modelInfo);
            }

            // The repository is filled before this presenter exists, and the using block disposes
            // the presenter once CreateDefaultComponents returns.
            using (var settings = _deviceSettingsPresenterFactory.Create(_mainForm))
            {
                settings.CreateDefaultComponents();
            }
        }
    }

    public sealed class ShowDeviceSettingsCommand : ICommand
	{
		private readonly IFormView _mainForm;

		public ShowDeviceSettingsCommand(IFormView mainForm)
		{
			_mainForm = mainForm;
		}

		public void Execute()
		{
			_mainForm.Presenter.ShowDeviceSettings(_mainForm);
		}
	}
}
