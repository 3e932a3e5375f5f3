/*
 * Acts as the MEF-exported host that device parameter containers call back into: it relays message
 * boxes to an injected messenger, links and unlinks program variables to container parameters,
 * persists and analyzes container store models, and talks Modbus to the main device. Most
 * collaborators are built in the constructor over the injected project settings repository, and
 * one change-model repository is shared by the save, load and analyze paths. Modbus requests
 * arrive as external ModbusParameter values, are converted with From into the application-layer
 * boundary type, passed to the read, write or reboot services against the single main device, and
 * converted back with To for the response.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using DomainTemplates;
using Nevron.UI.WinForm.Controls;
using Jalmenex.DeviceContainersVer2;
using Jalmenex.DeviceContainersVer2.ValueObjects;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.General;
using Jalmenex.MessageBox;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.ContainersVer2;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2.DeviceSettings;
using ProgramRelayFBD.ApplicationLayer.Interfaces;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.DeviceSettings;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Services;
using ProgramRelayFBD.DomainLayer.ContainersVer2.ValueObjects;
using ProgramRelayFBD.DomainLayer.VariableDescriptors;
using ProgramRelayFBD.DomainLayer.VariableDescriptors.Specifications;
using ProgramRelayFBD.DomainLayer.VariableDescriptors.VariableReferences.Specifications;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.DeviceSettings;
using Svg;
using ApplyEthernetSettingsRequest = Jalmenex.ExternalInterfaces.Interfaces.ApplyEthernetSettingsRequest;
using AutoParamData = Jalmenex.ExternalInterfaces.Interfaces.AutoParamData;
using DescriptionNodeValueData = Jalmenex.ExternalInterfaces.Interfaces.DescriptionNodeValueData;
using FindDescriptorSectionService = Jalmenex.DeviceContainersVer2.FindDescriptorSectionService;
using IModuleHost = Jalmenex.ExternalInterfaces.Interfaces.IModuleHost;
using Responce = Jalmenex.ExternalInterfaces.Interfaces.Responce;
using DomainTemplates.Specifications;
using DeviceDescriptionRepository = ProgramRelayFBD.InfrastructureLayer.ContainersVer2.DeviceDescriptionRepository;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2
{
    /// <summary>
    /// Exported under the IModuleHost contract, so MEF importers obtain it by that contract rather
    /// than by its concrete type.
    /// </summary>
    [Export(typeof(IModuleHost))]
    public sealed class ContainerParametersHost : IParametersContainerModuleHost
    {
        private readonly IShowingMessage _messenger;
        private readonly DeviceDescription _deviceDescription;
        private readonly IVariableManager _variableManager;
        private readonly IVariableReferenceFromContainerService _referenceFromContainerService;
        private readonly ISelectVariableFromContainersService _selectVariableFromContainersService;
        private readonly IContainerParameterUpdater _parameterUpdater;
        /// <summary>
        /// Created once in the constructor and handed to both the save and the analyze services,
        /// and read directly by LoadStoreModels, so all three work on the same stored changes.
        /// </summary>
        private readonly IContainerChangesModelRepository _containerChangeModelsRepository;
        private readonly SaveContainerStoreModelsService _saveContainerStoreModels;
        private readonly CalculateStartModbusRegisterService _calculateModbusRegister;
        private readonly IProjectSettingsModelRepository _projectSettingsModelRepo;
        /// <summary>
        /// Every Modbus read, write, apply and reboot in this class targets this device; none of
        /// those methods takes a device instance id.
        /// </summary>
        private readonly IDevice _mainDevice;
        private readonly IAnalyzeContainerChangesService _analyzeContainerChangesService;
        private readonly ReadModbusParametersService _readParametersService;
        private readonly WriteEthernetSettingsService _writeEthernetSettingsService;
        private readonly RebootDeviceService _rebootDeviceService;

        /// <summary>
        /// Only the messenger, the variable services, the updater, the repositories and the device
        /// are injected; the domain services are built here from the remaining repositories and
        /// factories.
        /// </summary>
        public ContainerParametersHost
        (
            IShowingMessage messenger,
            DeviceDescription description,
            IVariableManager variableManager,
            IVariableReferenceFromContainerService referenceFromContainerService,
            ISelectVariableFromContainersService selectVariableFromContainersService,
            IContainerParameterUpdater parameterUpdater,
            IProjectSettingsModelRepository projectSettingsModelRepo,
            ILinkerDescriptionItemRepository linkerDescriptionItemRepo,
            IContainerTemplateRepository containerTemplateRepository,
            IModbusParameterCommunication modbusParameterCommunication,
            IDevice mainDevice,
            IDevicesPasswordRepository devicesPasswordRepo,
            IDevicesPasswordFactory devicesPasswordFactory
        )
        {
            _messenger = messenger;
            _containerChangeModelsRepository = new ContainerChangesModelRepository(projectSettingsModelRepo);
            _referenceFromContainerService = referenceFromContainerService;
            _selectVariableFromContainersService = selectVariableFromContainersService;
            _deviceDescription = description;
            _parameterUpdater = parameterUpdater;
            _projectSettingsModelRepo = projectSettingsModelRepo;
            _mainDevice = mainDevice;
            _variableManager = variableManager;
            // One DeviceDescriptionRepository instance is shared by the save service and the
            // analyze service built below.
            var deviceDescriptionRepo = new DeviceDescriptionRepository(description, _projectSettingsModelRepo);
            _saveContainerStoreModels = new SaveContainerStoreModelsService
            (
                _containerChangeModelsRepository,
                linkerDescriptionItemRepo,
                containerTemplateRepository,
                new FindNodeIndexService(),
                new FindNodeValueService(),
                deviceDescriptionRepo
            );

            _calculateModbusRegister = new CalculateStartModbusRegisterService();

            _analyzeContainerChangesService
                = new AnalyzeContainerChangesService
                (
                    _containerChangeModelsRepository,
                    containerTemplateRepository,
                    deviceDescriptionRepo,
                    new FindDescriptorSectionService()
                );

            _readParametersService = new ReadModbusParametersService(modbusParameterCommunication);

            // The file-writing service is used only as the reboot service's transport.
            var writeFileService = new WriteFileByModbusService(description);

            var checkPasswordService = new CheckDevicePasswordService(devicesPasswordRepo, devicesPasswordFactory);

            _writeEthernetSettingsService = new WriteEthernetSettingsService(modbusParameterCommunication, checkPasswordService);

            // The reboot service receives its own password-check instance rather than the one
            // already given to the Ethernet write service.
            checkPasswordService = new CheckDevicePasswordService(devicesPasswordRepo, devicesPasswordFactory);

            _rebootDeviceService = new RebootDeviceService(writeFileService, checkPasswordService);
        }

        /// <summary>
        /// The three message methods forward their arguments unchanged to the injected messenger.
        /// </summary>
        public DialogResult ShowMessage(string text, MessageBoxButtons buttons, Image image, IWin32Window owner = null, 
            IHyperLinkProcessor hyperLinkProcessor = null, string footer = null)
        {
            return _messenger.ShowMessage(text, buttons, image, owner, hyperLinkProcessor, footer);
        }
        public void ShowNotification(string title, string message, Image image)
        {
            _messenger.ShowNotification(title, message, image);
        }
        public void ShowErrorMessageWithDetails(Exception exception, IWin32Window owner)
        {
            _messenger.ShowErrorMessageWithDetails(exception, owner);
        }
        /// <summary>
        /// Returns the description given at construction; the overload taking a device instance id
        /// can return an extension's description instead.
        /// </summary>
        public DeviceDescription GetDeviceDescription()
        {
            return _deviceDescription;
        }

        /// <summary>
        /// Written as an iterator, so the lookup service runs and File.Exists is checked per name
        /// only when the caller enumerates. For a returned name A, the result is A.template when
        /// that file exists, otherwise A; containerId -1 is passed through unchanged.
        /// </summary>
        public IEnumerable<string> GetSupportedContainerDescriptorFileNames(Guid deviceInstanceId, int containerId = -1)
        {
            var service = new GetContainerDescriptorFileNamesService(_projectSettingsModelRepo);

            var fileNames = service.GetByDeviceInstanceUniqueId(deviceInstanceId, _deviceDescription, containerId);

            foreach (var fileName in fileNames)
            {
                var templatePath = fileName + ".template";

                yield return System.IO.File.Exists(templatePath) ? templatePath : fileName;
            }
        }
        
        /// <summary>
        /// Always throws, so callers must not ask this host for context menu commands.
        /// </summary>
        public NCommand[] GetContextCommands(TreeNodeEx ownerNode)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The cast throws InvalidCastException when the device family is not a
        /// ContainersVer2System. As with descriptor files, a sibling file ending in .template is
        /// preferred over the plain link file when it exists.
        /// </summary>
        public string GetLinkFileName()
        {
            var deviceFamily = (ContainersVer2System)_deviceDescription.DeviceFamily;
            var path = System.IO.Path.Combine(JalmenexLogicFolderPath.JalmenexLogicBinDevicePath, deviceFamily.LinkFileName);
            var templatePath = path + ".template";
                
            return System.IO.File.Exists(templatePath) ? templatePath : path;
        }

        /// <summary>
        /// OfType drops any store model that is not an IContainerModel, so those are not saved.
        /// </summary>
        public void SaveContainerStoreModels(IEnumerable<IModelInfo> storeModels, Guid deviceInstanceUId)
        {
            _saveContainerStoreModels.SaveByDeviceInstance(deviceInstanceUId, storeModels.OfType<IContainerModel>());
        }
        
        /// <summary>
        /// Cast is deferred, so an element that is not an IModelInfo fails only when the caller
        /// enumerates the result.
        /// </summary>
        public IEnumerable<IModelInfo> LoadStoreModels(Guid deviceInstanceUId)
        {
            return _containerChangeModelsRepository.LoadAllByDeviceInstanceId(deviceInstanceUId).Cast<IModelInfo>();
        }

        /// <summary>
        /// A null current variable throws before any filter is built. The filter accepts the
        /// current variable by its unique id, or any variable that casts to the parameter's type,
        /// has no external references, and is not an array whose elements have references. Because
        /// of the Or, the existing choice stays selectable even if it no longer meets the other
        /// rules.
        /// </summary>
        public IVariableDescriptor SelectVariableForOutputParameter(string parameterType, string typeSize, IVariableDescriptor currentVariable)
        {
            if (currentVariable == null)
            {
                throw new ArgumentNullException(nameof(currentVariable));
            }

            var resultType = ParameterTypeConverter.ConvertToVariableType(parameterType, typeSize);
            var variableWithAnyReferenceSpecification = new VariableWithAnyExternalReferences();
            var variableTypeOrRefferenceSpecification = new OrSpecification<BaseVariableInfo>
            (
                new VariableUniqueIdSpecification(currentVariable.UniqueId),
                new AndSpecification<BaseVariableInfo>
                (
                    new ToVariableTypeCastSpecification(resultType),
                    new NotSpecification<BaseVariableInfo>(variableWithAnyReferenceSpecification),
                    new NotSpecification<BaseVariableInfo>(new ArrayWithElementReferencesSpecification(variableWithAnyReferenceSpecification))
                )
            );

            // The preferred type hint is derived from the converted type; Int and UInt map to
            // String here.
            return _selectVariableFromContainersService.SelectVariableFromSimpleContainer
            (
                GetPreferedType(resultType),
                currentVariable,
                variableTypeOrRefferenceSpecification
            );
        }

        /// <summary>
        /// Builds the same filter and preferred type as SelectVariableForOutputParameter; the two
        /// methods differ only in name.
        /// </summary>
        public IVariableDescriptor SelectVariableForInputParameter(string parameterType, string typeSize, IVariableDescriptor currentVariable)
        {
            if (currentVariable == null)
            {
                throw new ArgumentNullException(nameof(currentVariable));
            }

            var resultType = ParameterTypeConverter.ConvertToVariableType(parameterType, typeSize);
            var variableWithAnyReferenceSpecification = new VariableWithAnyExternalReferences();
            var variableTypeOrRefferenceSpecification = new OrSpecification<BaseVariableInfo>
            (
                new VariableUniqueIdSpecification(currentVariable.UniqueId),
                new AndSpecification<BaseVariableInfo>
                (
                    new ToVariableTypeCastSpecification(resultType),
                    new NotSpecification<BaseVariableInfo>(variableWithAnyReferenceSpecification),
                    new NotSpecification<BaseVariableInfo>(new ArrayWithElementReferencesSpecification(variableWithAnyReferenceSpecification))
                )
            );

            return _selectVariableFromContainersService.SelectVariableFromSimpleContainer
            (
                GetPreferedType(resultType),
                currentVariable,
                variableTypeOrRefferenceSpecification
            );
        }

        /// <summary>
        /// A reading reference carries the parameter's minimum and maximum through WithValidRange,
        /// and its size comes from ParameterType.SizeOf with the given type and size.
        /// </summary>
        public void AddReadingReferenceToVariable(
            Guid variableDescriptorUniqueId,
            string containerName, string pathFromCatalogNames, int parameterUniqueId,
            string parameterDisplayName, string minimumValue, string maximumValue,
            string parameterType, int parameterTypeSize, Guid deviceInstanceUId
        )
        {
            _referenceFromContainerService.AddReadingReferenceToVariable(
                variableDescriptorUniqueId,
                ParameterThatLinkedWithVariable.WithValidRange(
                    new ParameterPath(parameterDisplayName, containerName, pathFromCatalogNames),
                    parameterUniqueId, minimumValue, maximumValue), 
                    ParameterType.SizeOf(parameterType, parameterTypeSize).Size, deviceInstanceUId
                );
        }

        /// <summary>
        /// Unlike the reading reference, a writing reference is created without a valid range.
        /// </summary>
        public void AddWritingReferenceToVariable(
            Guid variableDescriptorUniqueId, 
            string containerName, string pathFromCatalogNames, int parameterUniqueId,
            string parameterDisplayName, 
            string parameterType, int parameterTypeSize, Guid deviceInstanceUId
        )
        {
            _referenceFromContainerService.AddWritingReferenceToVariable(
                variableDescriptorUniqueId,
                new ParameterThatLinkedWithVariable( 
                    new ParameterPath( parameterDisplayName, containerName, pathFromCatalogNames),
                    parameterUniqueId),
                    ParameterType.SizeOf(parameterType, parameterTypeSize).Size, deviceInstanceUId);
        }

        public void RemoveVariableReference(Guid variableDescriptorUniqueId, int parameterUniqueId)
        {
            _referenceFromContainerService.RemoveVariableReference(variableDescriptorUniqueId, parameterUniqueId);
        }

        public void ChangeLinkedParameterName(string parameterName, Guid variableDescriptorUniqueId, int parameterUniqueId)
        {
            _referenceFromContainerService.ChangeParameterName(parameterName, variableDescriptorUniqueId, parameterUniqueId);
        }

        /// <summary>
        /// Builds a new repository over the full variable list on every call, then looks up the
        /// variable by the pair of device instance id and parameter id.
        /// </summary>
        public IVariableDescriptor GetLinkedVariableByParameterId(Guid deviceInstanceUId, int parameterId)
        {
            return new LinkedVariablesRepository(_variableManager.GetVariables(null)).GetByDeviceInstanceParameter
            (
                new DeviceInstanceParameter(deviceInstanceUId, parameterId)
            );
        }

        /// <summary>
        /// The container instance number is derived from the stored device instance, then combined
        /// with the start register and offset from the auto-parameter data to give the first Modbus
        /// register.
        /// </summary>
        public int CalculateStartModbusRegister(AutoParamData autoParamData, Guid deviceInstanceUId)
        {
            var deviceInstance = _projectSettingsModelRepo.GetDeviceInstancelById(deviceInstanceUId);
            var instanceNumber = new DefineContainerInstanceNumberService().DefineByDeviceInstance(deviceInstance);

            return _calculateModbusRegister.CalculateByInstanceNumber
            (
                instanceNumber,
                new AutoParamSettings(autoParamData.StartModbusRegister, autoParamData.ExpOffset)
            );
        }

        /// <summary>
        /// A DeviceModel uses the host's own description and a DeviceExtensionModel supplies its
        /// own. A null or any other model type falls to default and throws NotSupportedException.
        /// </summary>
        public DeviceDescription GetDeviceDescription(Guid deviceInstanceUId)
        {
            var deviceInstance = _projectSettingsModelRepo.GetDeviceInstancelById(deviceInstanceUId);

            switch (deviceInstance)
            {
                case DeviceModel _:
                    return _deviceDescription;
                case DeviceExtensionModel deviceExtension:
                    return deviceExtension.DeviceDescription;
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Each external difference record is mapped to a domain DescriptionNodeValue of parameter
        /// id, property name and value. The projection is deferred, so mapping happens while the
        /// analyze service enumerates it.
        /// </summary>
        public IEnumerable<IModelInfo> CreateStoreModels(IEnumerable<DescriptionNodeValueData> differences,
            string containerName, IEnumerable<string> originallyModifiedContainerNames, Guid deviceInstanceUId)
        {
            return _analyzeContainerChangesService.AnalyzeByContainerDifferences
            (
                differences.Select(item 
                    => new DescriptionNodeValue(item.ParameterId, item.PropertyName, item.Value)
                ),
                containerName,
                originallyModifiedContainerNames,
                deviceInstanceUId
            );
        }

        /// <summary>
        /// ToListAsync materializes the results once, so values and errors in the response are two
        /// parallel sequences from the same list, in the same order. No exception is caught here,
        /// so communication failures propagate to the caller.
        /// </summary>
        public async Task<Jalmenex.ExternalInterfaces.Interfaces.ModbusParameterResponce> ReadParameters(ModbusParameterRequest request)
        {
            var collection = await _readParametersService.Read
            (
                request.Parameters.Select(From),
                _mainDevice
            ).ToListAsync();

            return new Jalmenex.ExternalInterfaces.Interfaces.ModbusParameterResponce(
                collection.Select(To), collection.Select(item => item.Error));
        }

        /// <summary>
        /// Only DeviceOfflineException is turned into an error response carrying its message; any
        /// other exception propagates.
        /// </summary>
        public async Task<Responce> WriteParameters(WritingModbusParameterRequest request)
        {
            try
            {
                var collection = await _writeEthernetSettingsService.Write
                (
                    request.Parameters.Select(From),
                    _mainDevice,
                    request.Owner
                ).ToListAsync();

                return new Jalmenex.ExternalInterfaces.Interfaces.ModbusParameterResponce(
                    collection.Select(To), collection.Select(item => item.Error));
            }
            catch (DeviceOfflineException offlineException)
            {
                return Responce.AsError(offlineException.Message);
            }
        }
        /// <summary>
        /// A parameter equal to default(ModbusParameter) means no parameter was given and selects a
        /// reboot. Otherwise the converted parameter is written through the Ethernet settings
        /// service.
        /// </summary>
        public async Task<Responce> ApplyEthernetSettings(ApplyEthernetSettingsRequest request)
        {
            try
            {
                if (request.ApplyParameter.Equals(default(Jalmenex.ExternalInterfaces.Interfaces.ModbusParameter)))
                {
                    await _rebootDeviceService.Reboot(_mainDevice, request.Owner);
                }
                else
                {
                    await _writeEthernetSettingsService.Apply(From(request.ApplyParameter), _mainDevice, request.Owner);
                }

                return Responce.Successful;
            }
            catch (Exception ex)
            {
                // Every exception is caught, so this method never throws. Modbus, offline and
                // cancellation errors report only their message, while any other exception is
                // reported with its full ToString text.
                return ex is ModbusException || ex is DeviceOfflineException || ex is OperationCanceledException 
                    ? Responce.AsError(ex.Message) 
                    : Responce.AsError(ex.ToString());
            }
        }

        /// <summary>
        /// Int, UInt and String all map to String, while Float and Bool map to themselves. Any
        /// other type throws NotSupportedException, which makes both variable selection methods
        /// fail for such parameters.
        /// </summary>
        private static VariableType GetPreferedType(VariableType variableType)
        {
            switch (variableType)
            {
                case VariableType.Int:
                case VariableType.UInt:
                case VariableType.String:
                    return VariableType.String;
                case VariableType.Float:
                case VariableType.Bool:
                    return variableType;
                default:
                    throw new NotSupportedException();
            }
        }
        /// <summary>
        /// Forwards unchanged to the injected parameter updater and returns its validation result.
        /// </summary>
        public ValidationResult Update(object value, int parameterId, Guid deviceInstanceUId)
        {
            return _parameterUpdater.Update(value, parameterId, deviceInstanceUId);
        }

        /// <summary>
        /// Copies id, register, type and size through the constructor and sets Value through the
        /// initializer, so no field is lost on the way in.
        /// </summary>
        private static ApplicationLayer.ContainersVer2.DeviceSettings.BoundaryDataObjects.ModbusParameter From(
            Jalmenex.ExternalInterfaces.Interfaces.ModbusParameter p)
        {
            return new ApplicationLayer.ContainersVer2.DeviceSettings.BoundaryDataObjects.ModbusParameter(p.UniqueId, p.Register, p.Type, p.Size)
            {
                Value = p.Value
            };
        }

        /// <summary>
        /// Reverse of From: all five fields, including Value, go into the external parameter's
        /// constructor.
        /// </summary>
        private static Jalmenex.ExternalInterfaces.Interfaces.ModbusParameter To(
            ApplicationLayer.ContainersVer2.DeviceSettings.BoundaryDataObjects.ModbusParameter p)
        {
            return new Jalmenex.ExternalInterfaces.Interfaces.ModbusParameter(p.UniqueId, p.Register, p.Type, p.Size, p.Value);
        }
    }
}
