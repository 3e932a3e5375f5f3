/*
 * Rebuilds the project-settings repository from the current device and then asks a freshly created
 * device-settings presenter to create its default components. Execute reads the device description
 * from the main form's presenter and clears the repository. It then chains four model additions on
 * a builder, using the form's device and project document, and adds each built model to the
 * repository. The repository is filled before the presenter is created, and the presenter is
 * disposed when Execute returns.
 */
using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.Interfaces;
using ProgramRelayFBD.DomainLayer;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.DeviceSettings;

public sealed class CreateDeviceSettingCommand : ICommand
{
    private readonly IFormView _mainForm;
    private readonly IDeviceSettingsPresenterFactory _deviceSettingsPresenterFactory;
    private readonly IProjectSettingsModelRepository _projectSettingsModelRepo;
    private readonly IShowProgressForm _showProgressForm;
    private readonly IModbusParameterCommunication _modbusParameterCommunication;

    public CreateDeviceSettingCommand(IFormView mainForm, IDeviceSettingsPresenterFactory deviceSettingsPresenterFactory,
        IProjectSettingsModelRepository projectSettingsModelRepository, IShowProgressForm showProgressForm, IModbusParameterCommunication modbusParameterCommunication)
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

        // Clearing first means the repository holds only the models built in this call, not those
        // left over from an earlier run.
        _projectSettingsModelRepo.Clear();
        foreach (var model in new ModelInfoCollectionBuilder(deviceDescription)
                     .AddScreenModel()
                     .AddDataTimeModel(_mainForm.Device)
                     .AddAlgorithmPropertiesModel()
                     .AddContainersVer2DeviceModel(_mainForm.GetProjectDocument())
                     .Build())
        {
            _projectSettingsModelRepo.Add(model);
        }

        // The `using` declaration disposes the presenter at the end of Execute, right after
        // CreateDefaultComponents returns or throws.
        using var deviceSettingsPresenter = _deviceSettingsPresenterFactory.Create(_mainForm, _showProgressForm, _modbusParameterCommunication);
        deviceSettingsPresenter.CreateDefaultComponents();
    }
}
