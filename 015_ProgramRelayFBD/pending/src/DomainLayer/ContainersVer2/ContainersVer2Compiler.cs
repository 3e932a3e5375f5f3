using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DomainTemplates;
using Jalmenex.Compiling;
using Jalmenex.ProgrammableRelay;
using Nevron.Diagram.WinForm;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.DomainLayer.Compilers;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Events;
using ProgramRelayFBD.DomainLayer.Events;
using ProgramRelayFBD.DomainLayer.SchemeAnalyzer;
using ProgramRelayFBD.DomainLayer.ST;
using ProgramRelayFBD.InfrastructureLayer.ContainersVer2;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2
{
    /// <summary>
    /// Компилятор схемы для реле с контейнерами второй версии: логика собирается генератором
    /// контейнеров, а по завершении сборки событие <see cref="CompilationCompletedEvent"/> передает
    /// программу построителю контейнеров.
    /// </summary>
    public sealed class ContainersVer2Compiler : BaseCompiler
    {
        /// <summary>
        /// Разбор и сборка программ всех компиляторов процесса идут по одной.
        /// </summary>
        private static readonly object _lock = new object();

        private readonly ContainersGeneratorVer2Factory _generatorFactory;
        private readonly FindContainerParameterLocationService _findContainerParameterLocationService;
        private readonly ILinkerDescriptionItemRepository _linkerDescriptionItemRepository;
        private readonly IAnalizeVariableService _analyzeVariablesService;
        private readonly ICompilingVariableInfoRepository _compilingVariableInfoRepository;
        private readonly IFunctionRepository _functionRepository;
        private readonly IProjectSettingsModelRepository _projectSettingsModelRepository;
        private readonly IDrawingDocumentRepository _drawingDocumentRepository;
        private IEnumerable<BaseAnalyzer> _analyzers = Enumerable.Empty<BaseAnalyzer>();

        internal ContainersVer2Compiler(NDrawingView view,
            DeviceDescription deviceDescription,
            ContainersGeneratorVer2Factory generatorFactory,
            IFormView mainForm,
            FindContainerParameterLocationService findContainerParameterLocationService,
            ILinkerDescriptionItemRepository linkerDescriptionItemRepository,
            IAnalizeVariableService analyzeVariablesService,
            GenerateDemultiplexerOfInputService generateDemultiplexerOfInputService,
            GenerateMultiplexerOfOutputsService generateMultiplexerOfOutputsService,
            ICompilingVariableInfoRepository compilingVariableInfoRepository,
            IFunctionRepository functionRepository,
            IProjectSettingsModelRepository projectSettingsModelRepository,
            IDrawingDocumentRepository drawingDocumentRepository)
            : base(view, deviceDescription, mainForm)
        {
            _generatorFactory = generatorFactory ?? throw new ArgumentNullException(nameof(generatorFactory));
            _findContainerParameterLocationService = findContainerParameterLocationService;
            _linkerDescriptionItemRepository = linkerDescriptionItemRepository;
            _analyzeVariablesService = analyzeVariablesService;
            _compilingVariableInfoRepository = compilingVariableInfoRepository;
            _functionRepository = functionRepository;
            _projectSettingsModelRepository = projectSettingsModelRepository;
            _drawingDocumentRepository = drawingDocumentRepository;
        }

        /// <summary>
        /// Анализаторы частей программы, которые работают после разбора схемы.
        /// </summary>
        internal ContainersVer2Compiler SetAnalyzers(IEnumerable<BaseAnalyzer> analyzers)
        {
            _analyzers = analyzers.ToList();
            return this;
        }

        protected override void ResetListErrorElements()
        {
            ((DrawingDocument)_document).ResetListErrorElements();
        }

        public override async Task<ProgramItem> CompilingAsync(Stream stream, CancellationToken cancellationToken, Action<Element> getElement)
        {
            DrawingDocument project = (DrawingDocument)_document;
            Generator generator = _generatorFactory.CreateGenerator(_deviceDescription);
            _configParameters.Add(_mainForm.Presenter);

            var rules = new ExclusiveElementRule(_mainForm, new StFunctionElementExistInLibraryRule(_functionRepository));
            var analyzer = new DefaultSchemeAnalyzer(project, generator, _drawingDocumentRepository, cancellationToken, rules);
            ProgramItem programItem = await TaskExtensions.WithAggregatedExceptions(
                analyzer.CreateProgramAsync(_analyzeVariablesService, el =>
                {
                    getElement?.Invoke(el);
                    rules.Run(el);
                }));

            _configParameters.AddRange(analyzer.GetConfigParameters());
            await TaskExtensions.WithAggregatedExceptions(
                DomainEvents.RaiseWithDeferredCreationAsync(() => new CompilationStartedEvent(generator)));

            using var logicStream = new MemoryStream();
            await TaskExtensions.WithAggregatedExceptions(Task.Factory.StartNew(() =>
            {
                lock (_lock)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    Compiling(generator, programItem, logicStream, cancellationToken);
                }
            }, cancellationToken, TaskCreationOptions.None, TaskScheduler.Default));

            byte[] logicContainerData = logicStream.ToArray();
            stream.Write(logicContainerData, 0, logicContainerData.Length);

            await TaskExtensions.WithAggregatedExceptions(DomainEvents.RaiseAsync(new CompilationCompletedEvent(
                project.GetVariableDescriptors().Cast<BaseVariableInfo>(),
                _linkerDescriptionItemRepository,
                programItem.Program,
                logicContainerData,
                _generatorFactory.CreateBuilderFacade(programItem.Program, _mainForm.Device),
                _findContainerParameterLocationService)));

            FireCompletedAnalysis(programItem);
            return programItem;
        }
    }
}
