/*
 * Adapts the form presenter, drawing document, project settings repository and generator facade
 * into the user-interface facade that code generation calls. It reads extension module models and
 * Modbus master interfaces from project settings. It pairs each module with its hardware
 * description and the device configuration for its slot, then builds low-level module structures
 * with parameters gathered from diagram elements. It also supplies the CRC initial value from the
 * project key file and the allocated visualization size from the presenter's module.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Nevron.Diagram;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.Helper;
using Jalmenex.ProgrammableRelay.Interfaces;
using Jalmenex.ProgrammableRelay.LowLevelStructures;
using Jalmenex.ProgrammableRelay.LowLevelStructures.MasterModbusStructures;
using Jalmenex.ProgrammableRelay.Series200;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.Factories;
using ProgramRelayFBD.InfrastructureLayer.Adapters;

namespace ProgramRelayFBD.Helper
{
    internal sealed class MainPresenterFacade : IUserInterfaceFacade
    {
        private readonly FormPresenter _presenter;
        private readonly DrawingDocument _project;
        private readonly IDeviceModuleParametersResolver _moduleParametersResolver;
        private readonly IGeneratorFacade _generatorFacade;
        private readonly IProjectSettingsModelRepository _projectSettingsModelRepo;
        private readonly CreateModbusRequestService _createModbusRequestService;

        public IGeneratorFacade GeneratorFacade => _generatorFacade;

        public MainPresenterFacade(FormPresenter presenter, DrawingDocument project, IDeviceModuleParametersResolver moduleParametersResolver, IGeneratorFacade generatorFacade,
                                   IProjectSettingsModelRepository projectSettingsModelRepo, CreateModbusRequestService createModbusRequestService)
        {
            _presenter = presenter;
            _project = project;
            _moduleParametersResolver = moduleParametersResolver;
            // Only the generator facade is null-checked; the other dependencies are stored as
            // passed in.
            _generatorFacade = generatorFacade ?? throw new ArgumentNullException(nameof(generatorFacade));
            _projectSettingsModelRepo = projectSettingsModelRepo;
            _createModbusRequestService = createModbusRequestService;
        }

        public IEnumerable<IDeviceModuleModelInfo> GetSortedDeviceModuleModels()
        {
            // Module models are ordered by slot number and materialised, so callers get a list in
            // ascending slot order.
            return _projectSettingsModelRepo.GetDeviceExtensionModels().OrderBy(key => key.SlotNumber).ToList();
        }

        public IEnumerable<MasterModbusInfo> GetMasterModbusInfos(CompositeGenerator generator)
        {
            // Only interfaces in Master mode are included; the sequence is lazy, so a new
            // MasterModbusInfo is built on each enumeration.
            return _projectSettingsModelRepo.GetModbusProtocolInterfaces().Where(item => item.ModbusMode == ModbusMode.Master)
                                            .Select(interfaceInfo => new MasterModbusInfo(interfaceInfo.GetDeviceInfos(),
                                                                                          _project.GetVariablesSource(),
                                                                                          _generatorFacade,
                                                                                          generator, _createModbusRequestService)
                                                                                                    {
                                                                                                        SlotNumber = interfaceInfo.SlotNumber
                                                                                                    });
        }

        /// <summary>
        /// This is an iterator, so nothing runs, not even the null check on compositeGenerator,
        /// until the sequence is first enumerated; each item pairs a module structure with its
        /// hardware description and parameters.
        /// </summary>
        public IEnumerable<ExtensionModuleInfo> GetDeviceModuleInfos(DeviceDescription deviceDescription, IEnumerable<DeviceDescription> moduleDescriptions, CompositeGenerator compositeGenerator)
        {
            if (compositeGenerator == null)
            {
                throw new ArgumentNullException(nameof(compositeGenerator));
            }

            var moduleModelInfos = GetSortedDeviceModuleModels().ToList();

            // The device's code page sets the text encoding for module structures, and GetEncoding
            // throws if that code page is unknown to the runtime.
            var encoding = Encoding.GetEncoding(deviceDescription.CodePage);

            var modules = moduleDescriptions.ToList();

            var parameterFactory = _presenter.DeviceParameterFactory;

            var devicesConfiguration = _presenter.CreateDevicesConfiguration();

            foreach (var moduleModelInfo in moduleModelInfos)
            {
                // Input and output parameters are collected from the diagram elements whose ids
                // the module model lists.
                var baseModuleParameters = _moduleParametersResolver.ResolveModuleParamertersFactory(moduleModelInfo, deviceDescription)
                                             .CreateModuleParameters(GetParameters(moduleModelInfo.InputIdentificators, _project, parameterFactory),
                                             GetParameters(moduleModelInfo.OutputIdentificators, _project, parameterFactory),
                                             _generatorFacade);

                // When the resolved factory returns null parameters, the module is skipped rather
                // than reported.
                if (baseModuleParameters == null)
                {
                    continue;
                }

                // Hardware descriptions are matched by device name, ignoring case; a missing one
                // throws with the module's hardware name in the message.
                var moduleDeviceDescription = modules.FirstOrDefault(item => string.Equals(item.Dev, moduleModelInfo.HardwareDev, StringComparison.OrdinalIgnoreCase) == true);

                if (moduleDeviceDescription == null)
                {
                    throw new InvalidOperationException(
                        string.Format(Jalmenex.ExternalInterfaces.Properties.Resources.ModuleDescriptionNotFound, moduleModelInfo.HardwareDev));
                }

                // Device configurations are matched at the module's slot number plus one, so
                // module slot 0 pairs with configuration slot 1.
                uint slotIndex = moduleModelInfo.SlotNumber + 1;

                var moduleDeviceConfiguration = devicesConfiguration.GetModuleDeviceConfigurations().FirstOrDefault(item => item.SlotNumber == slotIndex);

                // A slot with no configuration throws without a message.
                if (moduleDeviceConfiguration == null)
                {
                    throw new InvalidOperationException();
                }

                // The cast throws if the model info is not an IDeviceModuleModel; Address keeps
                // the unshifted slot number, and the version bytes are "V" plus the configured
                // version in code page 1251 whatever the device encoding is, so version 3 gives
                // the bytes of "V3".
                var structure = new DeviceModuleStructure((IDeviceModuleModel)moduleModelInfo, _generatorFacade, encoding, compositeGenerator)
                                {
                                    Address = moduleModelInfo.SlotNumber,
                                    Function = 1,
                                    VerValue = Encoding.GetEncoding(1251).GetBytes("V" + moduleDeviceConfiguration.DeviceVersion)
                                };

                yield return new ExtensionModuleInfo(structure, moduleDeviceDescription, baseModuleParameters);
            }
        }

        /// <summary>
        /// Looks each id up in the active layer, casts the found children to IDynamicElement, drops
        /// nulls and flattens the parameters each element's properties yield; a child of another
        /// type makes Cast throw.
        /// </summary>
        private static IEnumerable<IParameter> GetParameters(IEnumerable<Guid> identificators, Nevron.Diagram.NDrawingDocument drawing, IDeviceParameterFactory parameterFactory)
        {
            var getStructureParameters = new GetDeviceStructureParametersService();

            return identificators.Select(item => drawing.ActiveLayer.GetChildFromUniqueId(item))
                                 .Cast<IDynamicElement>().Where(item => item != null).SelectMany(item => getStructureParameters.Get(item.Properties, parameterFactory));
        }

        public uint GetCrcInitialiValue()
        {
            // Without a project program key file, the CRC starts from uint.MaxValue (0xFFFFFFFF);
            // with one, the value read from the file is used.
            if (!_presenter.HasProjectProgramKeyFile())
            {
                return uint.MaxValue;
            }

            return _presenter.GetProgramKeyValueFromFile();
        }

        public int GetVisualizationAllocatedSize(ICollection<byte> visualizationData, ICollection<byte> constantData)
        {
            // Throws if the presenter has no visualization module.
            var visualizationModule = _presenter.VisualizationModule ?? throw new InvalidOperationException();
            return visualizationModule.GetAllocatedSize(visualizationData, constantData);
        }
    }
}
