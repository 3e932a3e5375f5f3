/*
 * Compiles a scheme for relays with version-2 containers. During analysis each element passes
 * through the caller's callback and the rules, and its BaseVariableInfo descriptors are stored in
 * the compiling variable repository. An element that the output multiplexer service builds from
 * that repository is then appended after all others. The logic code is compiled under a lock into
 * a memory buffer, copied to the caller's stream, and handed to CompilationCompletedEvent with the
 * project's variable descriptors and a builder facade. The entry methods pair input and output
 * variables with container parameter locations from the same repository and services.
 */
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
using ProgramRelayFBD.DomainLayer.VariableDescriptors;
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
        /// <summary>
        /// Maps the global variable index of an input or output to its container parameter
        /// location.
        /// </summary>
        private readonly FindContainerParameterLocationService _findContainerParameterLocationService;
        private readonly ILinkerDescriptionItemRepository _linkerDescriptionItemRepository;
        private readonly IAnalizeVariableService _analyzeVariablesService;
        /// <summary>
        /// Filled during analysis with each element's variable descriptors; read for the output
        /// multiplexer and by the entry methods.
        /// </summary>
        private readonly ICompilingVariableInfoRepository _compilingVariableInfoRepository;
        private readonly IFunctionRepository _functionRepository;
        private readonly IProjectSettingsModelRepository _projectSettingsModelRepository;
        private readonly IDrawingDocumentRepository _drawingDocumentRepository;
        /// <summary>
        /// GenerateDemultiplexerCode calls it, and the input entries look their variables up in it.
        /// </summary>
        private readonly GenerateDemultiplexerOfInputService _generateDemultiplexerOfInputService;
        private readonly GenerateMultiplexerOfOutputsService _generateMultiplexerOfOutputsService;
        private IEnumerable<BaseAnalyzer> _analyzers = Enumerable.Empty<BaseAnalyzer>();

        /// <summary>
        /// Only the generator factory is checked for null; the other services are stored as given.
        /// </summary>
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
            _generateDemultiplexerOfInputService = generateDemultiplexerOfInputService;
            _generateMultiplexerOfOutputsService = generateMultiplexerOfOutputsService;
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
            // ToList takes a copy, so later changes to the caller's sequence do not reach the
            // compiler; a null sequence throws ArgumentNullException. Returning this lets the call
            // be chained after construction.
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
            // Unlike the compiler for relays without containers, this one uses the generator as
            // created, without a cast.
            Generator generator = _generatorFactory.CreateGenerator(_deviceDescription);
            _configParameters.Add(_mainForm.Presenter);
            // Reset before this compile's analysis and building start.
            _generateDemultiplexerOfInputService.Reset();

            // One rule object is built per compile and run on every element; it adds a check that
            // ST function elements exist in the function library.
            var rules = new ExclusiveElementRule(_mainForm, new StFunctionElementExistInLibraryRule(_functionRepository));
            var analyzer = new DefaultSchemeAnalyzer(project, generator, _drawingDocumentRepository, cancellationToken, rules);
            ProgramItem programItem = await TaskExtensions.WithAggregatedExceptions(
                analyzer.CreateProgramAsync(_analyzeVariablesService, el =>
                {
                    getElement?.Invoke(el);
                    rules.Run(el);
                    // Only elements that hold variable descriptors store anything, and OfType
                    // skips descriptors that are not BaseVariableInfo. The stored output
                    // descriptors later feed the multiplexer element appended after all blocks.
                    if (el is IVariableDescriptorContainer container)
                    {
                        foreach (BaseVariableInfo variableInfo in container.GetVariableDescriptors().OfType<BaseVariableInfo>())
                        {
                            _compilingVariableInfoRepository.Store(variableInfo, el);
                        }
                    }
                }));
            // Выходы, которые пишутся битами параметра, собираются в его переменную после всех блоков.
            programItem = new ProgramItem(programItem.Program,
                programItem.Elements.Concat(new[] { _generateMultiplexerOfOutputsService.Generate(
                    _compilingVariableInfoRepository.LoadOutputVariablesForBitMask(programItem.Program)) }),
                programItem.DocumentId);

            // The analyzer's configuration parameters follow the form presenter added at the
            // start.
            _configParameters.AddRange(analyzer.GetConfigParameters());
            await TaskExtensions.WithAggregatedExceptions(
                DomainEvents.RaiseWithDeferredCreationAsync(() => new CompilationStartedEvent(generator)));

            // The code goes to a memory buffer first because its bytes are needed twice: for the
            // caller's stream and for the completion event.
            using var logicStream = new MemoryStream();
            await TaskExtensions.WithAggregatedExceptions(Task.Factory.StartNew(() =>
            {
                lock (_lock)
                {
                    // Checked again once the lock is held, since another compilation may have held
                    // it for long.
                    cancellationToken.ThrowIfCancellationRequested();
                    Compiling(generator, programItem, logicStream, cancellationToken);
                }
            }, cancellationToken, TaskCreationOptions.None, TaskScheduler.Default));

            // ToArray copies the buffer; the same array is written to the stream and passed to the
            // event.
            byte[] logicContainerData = logicStream.ToArray();
            stream.Write(logicContainerData, 0, logicContainerData.Length);

            // Raised only after the code is in the caller's stream. Cast throws
            // InvalidCastException if any project variable descriptor is not a BaseVariableInfo.
            // The builder facade is made from the compiled program and the form's device.
            await TaskExtensions.WithAggregatedExceptions(DomainEvents.RaiseAsync(new CompilationCompletedEvent(
                project.GetVariableDescriptors().Cast<BaseVariableInfo>(),
                _linkerDescriptionItemRepository,
                programItem.Program,
                logicContainerData,
                _generatorFactory.CreateBuilderFacade(programItem.Program, _mainForm.Device),
                _findContainerParameterLocationService)));

            // CompletedAnalysis fires after the completion event's task has finished; an exception
            // anywhere above skips it.
            FireCompletedAnalysis(programItem);
            return programItem;
        }

        /// <summary>
        /// Replaces the empty base version: the input service generates the code and gets this
        /// compiler as an argument.
        /// </summary>
        public override void GenerateDemultiplexerCode(int variableId, GlobalVariableIndex globalVariableIndex, ProgramCode program, ISynchronizationContext context)
        {
            _generateDemultiplexerOfInputService.Generate(variableId, globalVariableIndex, program, this, context);
        }

        /// <summary>
        /// Входы программы с параметрами контейнеров, из которых они берут значения: вход, который
        /// читается битами, представлен переменной параметра.
        /// </summary>
        internal IEnumerable<ParameterToVariableEntry> GetInputVariableWithContainerParameterEntries(ProgramCode program)
        {
            // Inputs read by bits come first, then the other inputs, both loaded from the
            // repository for this program.
            return GetInputVariableWithContainerParameterEntries(
                _compilingVariableInfoRepository.LoadInputVariablesForBitMask(program)
                    .Concat(_compilingVariableInfoRepository.LoadInputVariablesButBitMask(program)),
                program);
        }

        internal IEnumerable<ParameterToVariableEntry> GetInputVariableWithContainerParameterEntries(IEnumerable<BaseInputVariableInfo> inputs, ProgramCode program)
        {
            // Each input's global index is looked up, and inputs with no location or an empty
            // container name are dropped. The variable used is the one the demultiplexer service
            // finds for the index, or else the input's own real variable. The query is lazy, so
            // the lookups run when the result is enumerated.
            return from input in inputs
                let index = input.GetGlobalVariableIndex()
                let location = _findContainerParameterLocationService.FindByInputVariableIndex(index)
                where !string.IsNullOrEmpty(location?.ContainerName)
                select new ParameterToVariableEntry(
                    _generateDemultiplexerOfInputService.FindInputVariable(index, program) ?? input.GetRealVariable(program),
                    location);
        }

        /// <summary>
        /// Выходы программы с параметрами контейнеров, в которые они пишут значения: выход, который
        /// пишется битами, представлен переменной параметра.
        /// </summary>
        internal IEnumerable<ParameterToVariableEntry> GetOutputVariableWithContainerParameterEntries(ProgramCode program)
        {
            // Outputs written by bits come first, then the other outputs.
            return GetOutputVariableWithContainerParameterEntries(
                _compilingVariableInfoRepository.LoadOutputVariablesForBitMask(program)
                    .Concat(_compilingVariableInfoRepository.LoadOutputVariablesButBitMask(program)),
                program);
        }

        internal IEnumerable<ParameterToVariableEntry> GetOutputVariableWithContainerParameterEntries(IEnumerable<BaseOutputVariableInfo> outputs, ProgramCode program)
        {
            // This works as for inputs: outputs without a container name are dropped. The
            // multiplexer service's variable for the index is preferred over the output's real
            // variable, and evaluation is lazy.
            return from output in outputs
                let index = output.GetGlobalVariableIndex()
                let location = _findContainerParameterLocationService.FindByOutputVariableIndex(index)
                where !string.IsNullOrEmpty(location?.ContainerName)
                select new ParameterToVariableEntry(
                    _generateMultiplexerOfOutputsService.FindOutputVariable(index, program) ?? output.GetRealVariable(program),
                    location);
        }
    }
}
