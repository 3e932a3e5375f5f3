/*
 * Supplies the Ver2 container generator for a device and the builder facade used for
 * visualization. Create, an override from GeneratorBaseFactory, reads the device extension models
 * from project settings on every call. It passes them into a new ContainersGeneratorVer2, together
 * with a new component factory, memory manager and variable factory for the given device.
 * CreateBuilderFacade wraps a program with a new links repository and the shared
 * additional-variable repository.
 */
using Jalmenex.ProgrammableRelay.Helper;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using System;

using System.Linq;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.ContainersVer2;
using Jalmenex.ProgrammableRelay.Factories;
using Jalmenex.ProgrammableRelay.Interfaces;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;

namespace ProgramRelayFBD.InfrastructureLayer.ContainersVer2
{
    internal sealed class ContainersGeneratorVer2Factory : GeneratorBaseFactory, IComponentsBuilderProvider
    {
        private readonly IGeneratorFacade _generatorFacade;
        private readonly IAdditionalVariableRepository _inputVariableRepository;
        private readonly IProjectSettingsModelRepository _projectSettingsModelRepo;
        private readonly IUserInterfaceFacade _userInterfaceFacade;

        public ContainersGeneratorVer2Factory(IGeneratorFacade generatorFacade, IAdditionalVariableRepository inputVariableRepository, IProjectSettingsModelRepository projectSettingsModelRepo, IUserInterfaceFacade userInterfaceFacade)
        {
            // Each dependency is required: a null argument throws ArgumentNullException when the
            // factory is constructed, not later inside Create or CreateBuilderFacade.
            _generatorFacade = generatorFacade ?? throw new ArgumentNullException(nameof(generatorFacade));
            _inputVariableRepository = inputVariableRepository ?? throw new ArgumentNullException(nameof(inputVariableRepository));
            _projectSettingsModelRepo = projectSettingsModelRepo ?? throw new ArgumentNullException(nameof(projectSettingsModelRepo));
            _userInterfaceFacade = userInterfaceFacade ?? throw new ArgumentNullException(nameof(userInterfaceFacade));
        }

        protected override Generator Create(DeviceDescription deviceDescription)
        {
            // Only entries that are DeviceExtensionModel are kept, and each becomes a pair of its
            // own device description and itself as IDeviceModuleInfo. OfType and Select are lazy,
            // so the filtering and projection run only when the generator enumerates the sequence.
            var decoders = _projectSettingsModelRepo.GetDeviceExtensionModels().OfType<DeviceExtensionModel>()
                .Select(item => (item.DeviceDescription, (IDeviceModuleInfo) item));
            return new ContainersGeneratorVer2(
                new ContainerSystemGeneratorComponentsFactory(deviceDescription, new VariableFactory()),
                new DynamicMemoryManager(deviceDescription),
                _generatorFacade,
                decoders,
                _userInterfaceFacade);
        }

        public IContainersVer2BuilderFacade CreateBuilderFacade(ProgramCode program, Device device)
        {
            // The device argument is not read here. Every call gets its own
            // LogicContainerLinksRepository, while the additional-variable repository is shared
            // across calls.
            return new VisualizationBuilderFacade(program, new LogicContainerLinksRepository(), _inputVariableRepository);
        }
    }
}
