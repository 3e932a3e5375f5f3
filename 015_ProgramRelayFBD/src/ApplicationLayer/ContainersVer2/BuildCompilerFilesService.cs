/*
 * Builds the compiler files for the ContainersVer2 target. BuildProgram requires a
 * ContainersVer2Compiler and loads the logic container descriptor, which the program builder fills
 * from the program. The descriptor is then stored on a thread-pool task, and the visualization is
 * built from it. Next, consistency data is set up and container instances are generated. Finally,
 * links are built by inputs/outputs and by variables, link nodes are updated for every device
 * family, and the linker description items are saved. The same descriptor object is passed through
 * the descriptor, storage, visualization and input/output link steps.
 */
using Jalmenex.Compiling;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using ProgramRelayFBD.Properties;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2
{
    internal sealed class BuildCompilerFilesService : IBuildCompilerFilesService
    {
        private readonly GenerateContainerInstancesService _containerInstancesService;
        private readonly IAdditionalFileRecordRepository _additionalProgramFilesRepository;
        private readonly IUpdateLinkNodesService _updateLinkNodesService;
        private readonly IDeviceDescriptionRepository _deviceDescriptionRepository;
        private readonly IContainerRepository _containerRepository;

        public BuildCompilerFilesService(
            GenerateContainerInstancesService containerInstancesService,
            IAdditionalFileRecordRepository additionalProgramFilesRepository,
            IUpdateLinkNodesService updateLinkNodesService,
            IDeviceDescriptionRepository deviceDescriptionRepository,
            IContainerRepository containerRepository)
        {
            _containerInstancesService = containerInstancesService;
            // Only this dependency is checked for null at construction.
            _additionalProgramFilesRepository = additionalProgramFilesRepository
                ?? throw new ArgumentNullException(nameof(additionalProgramFilesRepository));
            _updateLinkNodesService = updateLinkNodesService;
            _deviceDescriptionRepository = deviceDescriptionRepository;
            _containerRepository = containerRepository;
        }

        public async Task BuildProgram(
            IContainersVer2BuilderFacade builderFacade,
            ProgramCode program,
            ICompiler compiler,
            IContainerRepository containerRepository,
            IProgramBuilder programBuilder,
            ISetupConsistenceData consistencyService,
            IParameterDescriptorRepository parameterDescriptorRepo)
        {
            // Any other compiler type throws InvalidOperationException before any work is done.
            if (!(compiler is ContainersVer2Compiler compilerVer2))
            {
                throw new InvalidOperationException();
            }

            ContainerDescriptor logicContainerDescriptor = _containerRepository.LoadLogicContainer();

            programBuilder.BuildLogicContainerDescriptorAsync(
                program, compilerVer2, logicContainerDescriptor, parameterDescriptorRepo);
            // Storing runs before visualization, and both receive the same descriptor instance.
            await StoreLogicContainer(logicContainerDescriptor).WithAggregatedExceptions();
            await builderFacade.BuildVisualizationAsync(programBuilder, logicContainerDescriptor)
                .WithAggregatedExceptions();

            consistencyService.SetupConsistenceData(_additionalProgramFilesRepository);
            _containerInstancesService.Generate(_containerRepository);

            // The device families are loaded into a list once and then passed to the link node
            // update.
            var containersVer2Systems = _deviceDescriptionRepository.LoadAllDevicesFamilies().ToList();
            programBuilder.BuildLogicContainerLinksByInputOutput(logicContainerDescriptor);
            programBuilder.BuildLogicContainerLinksByVariables(program);
            programBuilder.UpdateLinksNode(_updateLinkNodesService, containersVer2Systems);
            await programBuilder.SaveLinkerDescriptionItems().WithAggregatedExceptions();
        }

        /// <summary>
        /// Runs the repository store on the thread pool. A FileTemplateNotCreatedException is
        /// rethrown as InvalidOperationException with the LogicFileTemplateNotCreated message, and
        /// the original exception is not attached as the inner exception.
        /// </summary>
        private Task StoreLogicContainer(ContainerDescriptor logicContainerDescriptor)
        {
            return Task.Run(() =>
            {
                try
                {
                    _containerRepository.StoreLogicContainer(logicContainerDescriptor);
                }
                catch (FileTemplateNotCreatedException)
                {
                    throw new InvalidOperationException(Resources.LogicFileTemplateNotCreated);
                }
            });
        }
    }
}
