/*
 * Builds the device settings presenter together with a callback that creates its component
 * provider. When the presenter invokes the callback, the private Create reads the current device
 * description and chooses a provider by the family's container version. Version 2 wires container,
 * password, date-time, remote-slave and variable services that share repositories and managers.
 * Versions 0 and 1 get the default provider with the add-on facade. A validator chain over one
 * register range checks remote network variables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommandProcessor;
using Nevron.Diagram;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.ExternalInterfaces.Validators;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2.Master;
using ProgramRelayFBD.ApplicationLayer.Interfaces;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.ApplicationLayer.Series200.DeviceSettings;
using ProgramRelayFBD.ApplicationLayer.Settings;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.Factories;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.InfrastructureLayer.Adapters.AddOns;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Master;
using ProgramRelayFBD.InfrastructureLayer.Adapters.DeviceSettings;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization;
using ProgramRelayFBD.InfrastructureLayer.ContainersVer2;
using ProgramRelayFBD.InfrastructureLayer.Details.ContainersVer2.DeviceSettings;
using ProgramRelayFBD.InfrastructureLayer.Details.Serialization;
using ProgramRelayFBD.Proxies;
using InputOutputModuleHost = ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.InputOutputModuleHost;

namespace ProgramRelayFBD.InfrastructureLayer.Details;

public sealed class DeviceSettingsPresenterBuilder : IDeviceSettingsPresenterFactory
{
	private readonly AddOnsInstallerFacade _addOnsInstallerFacade;

	private readonly IProjectSettingsModelRepository _projectSettingsModelRepo;

	private readonly IContainerTemplateRepository _containerTemplateRepository;

	private readonly IDescriptionItemRepository _descriptionItemRepository;

	private readonly RunProjectJsonConverter _runProjectJsonConverter;

	private readonly IDevicesPasswordRepository _devicesPasswordRepo;

	private readonly IMoveFileService _moveFileService;

	public DeviceSettingsPresenterBuilder(AddOnsInstallerFacade addOnsInstallerFacade, IProjectSettingsModelRepository projectSettingsModelRepo, IContainerTemplateRepository containerTemplateRepository, IDescriptionItemRepository descriptionItemRepository, RunProjectJsonConverter runProjectJsonConverter, IDevicesPasswordRepository devicesPasswordRepo, IMoveFileService moveFileService)
	{
		_addOnsInstallerFacade = addOnsInstallerFacade;
		_projectSettingsModelRepo = projectSettingsModelRepo;
		_containerTemplateRepository = containerTemplateRepository;
		_descriptionItemRepository = descriptionItemRepository;
		// Only this dependency is checked for null here; the others are stored as given.
		_runProjectJsonConverter = runProjectJsonConverter ?? throw new ArgumentNullException("runProjectJsonConverter");
		_devicesPasswordRepo = devicesPasswordRepo;
		_moveFileService = moveFileService;
	}

	public DeviceSettingsPresenter Create(IFormView mainForm, IShowProgressForm showProgressForm, IModbusParameterCommunication modbusParameterCommunication, IEventAggregator eventAggregator = null)
	{
		// The list is materialized once, so the presenter and each later callback see the same
		// list.
		List<DeviceDescription> moduleDescriptions = ModuleDescriptionAgent.Instance.GetModuleDescriptions().ToList();
		// A null aggregator becomes a no-op one, so downstream services always get an instance and
		// their events are dropped.
		IEventAggregator eventAggregator2 = eventAggregator ?? new EmptyEventAggregator();
		ReadParametersService readParametersService = new ReadParametersService(mainForm.Presenter.DeviceParameterFactory);
		FormPresenter presenter = mainForm.Presenter;
		// The lambda captures this call's arguments. The device description is read when the
		// presenter invokes the lambda, not here, so the chosen provider follows the device at
		// that moment.
		return new DeviceSettingsPresenter(presenter, moduleDescriptions, (DeviceSettingsPresenter settings) => Create(settings, mainForm, moduleDescriptions, eventAggregator2, showProgressForm, modbusParameterCommunication), readParametersService);
	}

	private IDeviceSettingComponentsProvider Create(DeviceSettingsPresenter deviceSettingsPresenter, IFormView mainForm, IEnumerable<DeviceDescription> moduleDescriptions, IEventAggregator eventAggregator, IShowProgressForm showProgressForm, IModbusParameterCommunication modbusParameterCommunication)
	{
		FormPresenter presenter = mainForm.Presenter;
		DeviceDescription deviceDescription = presenter.GetDeviceDescription();
		// Built before the switch because both provider kinds receive it.
		ReformatDeviceTemplatesService reformatDeviceTemplatesService = new ReformatDeviceTemplatesService(showProgressForm, _moveFileService, _runProjectJsonConverter, new GetAvailableFileNameService());
		// Example: VersionContainers 2 gives DeviceContainerComponentsProvider, 0 or 1 gives
		// DefaultComponentsProvider, and 3 throws NotSupportedException.
		switch (deviceDescription.DeviceFamily.VersionContainers)
		{
		case 2:
		{
			// Version 2 requires an open project document; its variable manager and unique id feed
			// several services below.
			DrawingDocument projectDocument = mainForm.GetProjectDocument() ?? throw new InvalidOperationException();
			VariableInfoManager managerInfoVariables = projectDocument.ManagerInfoVariables;
			IVariablePageFactory variablePageFactory = presenter.CreateVariablePageFactoryByProject();
			TimeContainerFactory timeContainerFactory = new TimeContainerFactory(deviceDescription, _descriptionItemRepository);
			SelectVariableFromContainersService variableService = new SelectVariableFromContainersService(presenter, variablePageFactory, managerInfoVariables, presenter, _projectSettingsModelRepo, deviceDescription);
			// Both repositories wrap the same settings repository. The same instances are passed
			// to every component below that needs them, so all of them work on one set of data.
			RemoteSlaveDeviceRepository remoteSlaveDeviceRepo = new RemoteSlaveDeviceRepository(_projectSettingsModelRepo);
			RemoteVariableModelRepository remoteVariableModelRepo = new RemoteVariableModelRepository(_projectSettingsModelRepo);
			GetFirstAvailableModbusAddressService firstAvailableModbusAddressService = new GetFirstAvailableModbusAddressService(new GetFreeModbusAddressService());
			AdapterToMasterContext masterContext = new AdapterToMasterContext(eventAggregator);
			// Built from the device's master Modbus read and write function lists. It is shared by
			// the validator chain, the slave devices component and the template service.
			NetworkVariableFunctionManager functionManager = new NetworkVariableFunctionManager(deviceDescription.MasterModbus.ReadFunctions, deviceDescription.MasterModbus.WriteFunctions);
			UpdateRemoteVariableService updateRemoteVariableService = new UpdateRemoteVariableService(remoteVariableModelRepo, managerInfoVariables, CreateValidatorChain(functionManager), masterContext);
			Guid uniqueId = projectDocument.UniqueId;
			// This one synchronization service, bound to the project's unique id, is shared by the
			// slave devices component, the template service and the provider.
			SynchronizeWithVariableManagerService synchronizeWithVariableManagerService = new SynchronizeWithVariableManagerService(managerInfoVariables, uniqueId, eventAggregator);
			RemoteSlaveDevicesComponent updateComponent = new RemoteSlaveDevicesComponent(remoteVariableModelRepo, remoteSlaveDeviceRepo, synchronizeWithVariableManagerService, functionManager, firstAvailableModbusAddressService, eventAggregator, managerInfoVariables);
			AddSlaveDeviceFromTemplateService addFromTemplateService = new AddSlaveDeviceFromTemplateService(functionManager, remoteSlaveDeviceRepo, remoteVariableModelRepo, synchronizeWithVariableManagerService);
			// Password checks use a service from the form presenter, checked against the form's
			// current device.
			PasswordContainerHost passwordContainerHost = new PasswordContainerHost(deviceDescription, mainForm.Device, mainForm.Presenter.CreateCheckDevicePasswordService(), presenter);
			ParameterContainerModuleHostFactory moduleHostFactory = new ParameterContainerModuleHostFactory(mainForm, managerInfoVariables, _projectSettingsModelRepo, _containerTemplateRepository, _descriptionItemRepository, _devicesPasswordRepo, modbusParameterCommunication);
			DateTimeContainerHost ownerHost = new DateTimeContainerHost(presenter, mainForm.Device, timeContainerFactory);
			return new DeviceContainerComponentsProvider(passwordContainerHost, presenter, moduleHostFactory, ownerHost, variableService, updateComponent, eventAggregator, updateRemoteVariableService, _projectSettingsModelRepo, remoteSlaveDeviceRepo, synchronizeWithVariableManagerService, remoteVariableModelRepo, reformatDeviceTemplatesService, addFromTemplateService);
		}
		case 0:
		case 1:
			// Needs no project document. Only this branch uses the add-on facade and module
			// descriptions, and it passes the settings presenter that invoked the callback to both
			// the interface host and the provider.
			return new DefaultComponentsProvider(presenter, new InputOutputModuleHost(deviceDescription), new InterfaceModuleHostAdapter(presenter, deviceSettingsPresenter, _projectSettingsModelRepo, reformatDeviceTemplatesService, ShowVariableReferencesService.Instance), deviceSettingsPresenter, _addOnsInstallerFacade, moduleDescriptions, _projectSettingsModelRepo);
		default:
			throw new NotSupportedException();
		}
	}

	/// <summary>
	/// Built from the end: the write-function validator has no successor, and each later validator
	/// takes the previous one. The returned address validator therefore wraps the bit,
	/// register-range, read-function and write-function validators, in that order.
	/// </summary>
	private static BaseValidator<IRs485VariableInfo> CreateValidatorChain(NetworkVariableFunctionManager functionManager)
	{
		NetworkVariableWriteFunctionValidator writeValidator = new NetworkVariableWriteFunctionValidator(functionManager, null);
		NetworkVariableReadFunctionValidator readValidator = new NetworkVariableReadFunctionValidator(functionManager, writeValidator);
		ModbusRegisterRangeValidator rangeValidator = new ModbusRegisterRangeValidator(GetStorageDescription().GetModbusRegisterRanges(), readValidator);
		NetworkVariableBitValidator bitValidator = new NetworkVariableBitValidator(rangeValidator);
		return new NetworkVariableAddressValidator(bitValidator);
	}

	/// <summary>
	/// One storage area with one range that starts at register 0 and has a count of 65536, matching
	/// the 65536 addresses of the 16-bit Modbus register space.
	/// </summary>
	private static IEnumerable<StorageDescription> GetStorageDescription()
	{
		return new List<StorageDescription>(new StorageDescription[1]
		{
			new StorageDescription(new List<AddressOutside>
			{
				new AddressOutside
				{
					AddressRegister = "0",
					Count = 65536
				}
			})
		});
	}
}
