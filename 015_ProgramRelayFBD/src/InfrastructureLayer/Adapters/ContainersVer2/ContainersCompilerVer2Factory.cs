/*
 * Builds a ContainersVer2Compiler for one drawing view and device by wiring a fresh set of
 * per-compile services around repositories that are injected once. Each CreateCompiler call clears
 * the shared additional-variable repository and maps bus positions to the main device and its
 * extension modules. It also creates a new CompilingVariableInfoRepository that the generator
 * services, the compiled-variable specification and the compiler all share. A composed
 * specification selects which variables get extra logic elements. Analyzers are attached only when
 * the main form's presenter has a visualization module.
 */
using Jalmenex.DeviceContainersVer2;
using Jalmenex.General;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Compilers;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Specifications;
using ProgramRelayFBD.DomainLayer.SchemeAnalyzer;
using ProgramRelayFBD.DomainLayer.SchemeModels;
using ProgramRelayFBD.DomainLayer.ST;
using ProgramRelayFBD.DomainLayer.VariableDescriptors;
using ProgramRelayFBD.DomainLayer.VariableDescriptors.Specifications;
using ProgramRelayFBD.DomainLayer.VariableDescriptors.VariableReferences.Specifications;
using ProgramRelayFBD.Helper;
using ProgramRelayFBD.InfrastructureLayer.ContainersVer2;
using System.Collections.Generic;
using System.Linq;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using DomainTemplates.Specifications;
using GenerateElementServices = ProgramRelayFBD.ApplicationLayer.ContainersVer2.GenerateElementServices;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2
{
    sealed class ContainersCompilerVer2Factory : ICompilerFactory
    {
        private readonly IFormView _formMain;
        private readonly ContainersGeneratorVer2Factory _generatorFactory;
        private readonly ILinkerDescriptionItemRepository _linkerDescriptionItemRepository;
        private readonly IAdditionalVariableRepository _additionalVariableRepository;
        private readonly IMappingParameterRepository _mappingParameterRepository;
        private readonly IFunctionRepository _stCodeElementRepository;
        private readonly IProjectSettingsModelRepository _projectSettingsModelRepository;
        private readonly IContainerTemplateRepository _containerTemplateRepository;
        private readonly IDrawingDocumentRepository _drawingDocumentRepo;

        /// <summary>
        /// Only stores the dependencies; all compile-specific objects are built later, in
        /// CreateCompiler.
        /// </summary>
        public ContainersCompilerVer2Factory(IFormView formMain,
                                             ContainersGeneratorVer2Factory generatorFactory,
                                             ILinkerDescriptionItemRepository linkerDescriptionItemRepository,
                                             IAdditionalVariableRepository inputVariableRepository,
                                             IMappingParameterRepository mappingParameterRepository,
                                             IFunctionRepository stCodeElementRepository,
                                             IProjectSettingsModelRepository projectSettingsModelRepository,
                                             IContainerTemplateRepository containerTemplateRepository,
                                             IDrawingDocumentRepository drawingDocumentRepo)
        {
            _formMain = formMain;
            _generatorFactory = generatorFactory;
            _linkerDescriptionItemRepository = linkerDescriptionItemRepository;
            _additionalVariableRepository = inputVariableRepository;
            _mappingParameterRepository = mappingParameterRepository;
            _stCodeElementRepository = stCodeElementRepository;
            _projectSettingsModelRepository = projectSettingsModelRepository;
            _containerTemplateRepository = containerTemplateRepository;
            _drawingDocumentRepo = drawingDocumentRepo;
        }

        public BaseCompiler CreateCompiler(DrawingView view, DeviceDescription deviceDescription, bool isUpdatesIndicators = true)
        {
            // Clearing first keeps variables generated by an earlier compile from carrying into
            // this one. Any compiler created before holds the same repository, so it is cleared
            // for that compiler too.
            _additionalVariableRepository.Clear();

            // Bus positions are slot number plus one, leaving position 0 for the main device. For
            // example, slots 0 and 2 map to positions 1 and 3. If two extensions share a slot
            // number, ToDictionary throws ArgumentException. If a slot number of -1 produces
            // position 0, the Add below throws.
            var extensions = _projectSettingsModelRepository.GetDeviceExtensionModels().OfType<DeviceExtensionModel>()
                .ToDictionary(item => (DevicePositionOnBus)(item.SlotNumber + 1), item => item.DeviceDescription);
            extensions.Add((DevicePositionOnBus)0, deviceDescription);

            // Built per call because it wraps this call's main device description.
            var deviceRepository = new DeviceDescriptionRepository(deviceDescription, _projectSettingsModelRepository);
            var determineAdditionalVariableTypeService = new DetermineAdditionalVariableTypeService(_containerTemplateRepository, new FindDescriptorSectionService(), new FindParameterPropertyService(new FindPropertySectionService()), deviceRepository);

            // One instance per compile. The network and remote generators, the
            // VariableIsCompiledSpecification below and the compiler all receive it, so what one
            // records is visible to the others.
            var compilingVariableInfoRepository = new CompilingVariableInfoRepository();
            // Storage updaters plus input/output generators for standard, network and remote
            // variables. All of them write into the shared additional-variable repository and are
            // handed together to AnalizeVariablesWithReferences.
            var generateAdditionalLogicElementsServices = new IGenerateAdditionalLogicElementsService[]
            {
                new UpdateStorageContainerFromVariable(_additionalVariableRepository),
                new UpdateStorageContainerFromNetworkVariable(_additionalVariableRepository, _mappingParameterRepository),
                new GenerateElementServices.GenerateAdditionalInputOfNetworkVariable(_additionalVariableRepository, determineAdditionalVariableTypeService, compilingVariableInfoRepository, _mappingParameterRepository),
                new GenerateElementServices.GenerateAdditionalOutputOfNetworkVariable(_additionalVariableRepository, compilingVariableInfoRepository, _mappingParameterRepository),
                new GenerateElementServices.GenerateAdditionalInputOfStandardVariable(_additionalVariableRepository, determineAdditionalVariableTypeService),
                new GenerateElementServices.GenerateAdditionalOutputOfStandardVariable(_additionalVariableRepository),
                new GenerateElementServices.GenerateAdditionalInputOfRemoteVariable(_additionalVariableRepository, compilingVariableInfoRepository),
                new GenerateElementServices.GenerateAdditionalOutputOfRemoteVariable(_additionalVariableRepository, compilingVariableInfoRepository)
            };

            // A single location service is shared by the demultiplexer, the multiplexer and the
            // compiler, so all three resolve container parameters against the same position map.
            var findContainerParameterLocationService = new FindContainerParameterLocationService(extensions);
            var generateDemultiplexerOfInputService = new GenerateDemultiplexerOfInputService(new GenerateVariableIndexRangeService(extensions), findContainerParameterLocationService);
            var generateMultiplexerOfOutputsService = new GenerateMultiplexerOfOutputsService(new MultiplexerFactory(), findContainerParameterLocationService);

            // A variable is selected when it has any external reference, or when it is a
            // RemoteNetworkVariableInfo with a VariableReferenceFromDocument reference. In both
            // cases it must not already be marked compiled in compilingVariableInfoRepository. For
            // example, a remote network variable referenced only from the document qualifies until
            // the repository records it as compiled.
            var analyzeVariablesWithReferences = new AnalizeVariablesWithReferences(generateAdditionalLogicElementsServices,
                new AnalizeVariablesWithExternalReferencesOnly(
                    new AndSpecification<BaseVariableInfo>(
                        new OrSpecification<BaseVariableInfo>(
                            new VariableWithAnyExternalReferences(),
                            new AndSpecification<BaseVariableInfo>(new VariableOfTypeSpecification<RemoteNetworkVariableInfo>(), new VariableWithReferenceOfTypeSpecification<VariableReferenceFromDocument>())),
                        new NotSpecification<BaseVariableInfo>(new VariableIsCompiledSpecification(compilingVariableInfoRepository)))));

            // SetAnalyzers is chained, and its return value is what this method returns as the
            // BaseCompiler.
            return new ContainersVer2Compiler(view,
                                              deviceDescription,
                                              _generatorFactory,
                                              _formMain,
                                              findContainerParameterLocationService,
                                              _linkerDescriptionItemRepository,
                                              analyzeVariablesWithReferences,
                                              generateDemultiplexerOfInputService,
                                              generateMultiplexerOfOutputsService,
                                              compilingVariableInfoRepository,
                                              _stCodeElementRepository,
                                              _projectSettingsModelRepository,
                                              _drawingDocumentRepo)
                .SetAnalyzers(GetAnalyzers(_formMain.Presenter));
        }

        /// <summary>
        /// Yields each extension's DeviceDescription lazily, without the bus positions that
        /// CreateCompiler assigns.
        /// </summary>
        private IEnumerable<DeviceDescription> GetExtensionModuleSystems()
        {
            return _projectSettingsModelRepository.GetDeviceExtensionModels().OfType<DeviceExtensionModel>()
                .Select(item => item.DeviceDescription);
        }

        /// <summary>
        /// An iterator, so the presenter's VisualizationModule is read only when the sequence is
        /// enumerated, not when the method is called. When no module is present, the sequence is
        /// empty.
        /// </summary>
        private static IEnumerable<BaseAnalyzer> GetAnalyzers(FormPresenter mainPresenter)
        {
            // The empty property pattern matches only a non-null value and binds it to simulator.
            if (mainPresenter.VisualizationModule is {} simulator)
            {
                yield return new AnalyzerManagerScreens(simulator);
            }
        }
    }
}
