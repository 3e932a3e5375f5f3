/*
 * Exports one ST function block to a .fbst file chosen by the user. Handle loads the block and
 * asks for a destination path. It then has the ST context verify the compilation units for the
 * block and builds a preview element, a screenshot and input/output metadata. Everything goes to
 * the serialization processor together with the nested invoked element ids and the minimum
 * required version. GetNestedElementIds walks the invocation tree through both the function block
 * and the function repositories. A missing block or metadata entry, or any compilation error, ends
 * the export with InvalidOperationException.
 */
namespace ProgramRelayFBD.ApplicationLayer.ST.Exporting
{
    using CommandProcessor; 
    using STContext.Messages.CommandResults; 
    using STContext.Messages.Commands; 
    using System; 
    using System.Collections.Generic; 
    using System.Linq; 
    using System.Threading.Tasks;
    using DomainLayer.ST;
    using DomainLayer.ST.MetaData;
    using DomainLayer.SchemeModels.Elements;
    using DomainLayer.ElementBuilders;
    using BoundaryObjects;

    /// <summary>
    /// Экспортирующий обработчик, который экспортирует базовые функциональные блоки. 
    /// </summary>
    internal sealed class
        ExportFunctionBlockToFileService : IExportToFileProcessor<ExportStProgramElementCommand>
    {
        private readonly IFunctionBlockRepository _functionBlockRepo;
        private readonly ICommandProcessor _stContextProcessor;
        private readonly IExportToFileProcessor<SerializeStProgramElementCommand> _serializeProcessor;
        private readonly IGenerateElementScreenshot _generateElementScreenshot;
        private readonly ISerializationPresenter _serializationPresenter;
        private readonly IFunctionRepository _functionRepository;
        private readonly IDateTimeProvider _dateTimeProvider;
        private readonly IFunctionBlockMetaDataRepository _functionBlockMetaDataRepository;

        private readonly IGetCodeElementMinRequiredVersionService _functionBlockMinRequiredVersionService;
        private readonly IGenerateInOutsMetaDataService _generateInOutsMetaDataService;

        public ExportFunctionBlockToFileService(IFunctionBlockRepository functionBlockRepo,
            ICommandProcessor stContextProcessor,
            IExportToFileProcessor<SerializeStProgramElementCommand> serializeProcessor,
            IGenerateElementScreenshot generateElementScreenshot, ISerializationPresenter serializationPresenter,
            IFunctionRepository functionRepository,
            IDateTimeProvider dateTimeProvider,
            IFunctionBlockMetaDataRepository functionBlockMetaDataRepository,
            IGetCodeElementMinRequiredVersionService functionBlockMinRequiredVersionService,
            IGenerateInOutsMetaDataService generateInOutsMetaDataService)
        {
            _functionBlockRepo = functionBlockRepo;
            _stContextProcessor = stContextProcessor;
            _serializeProcessor = serializeProcessor;
            _generateElementScreenshot = generateElementScreenshot;
            _serializationPresenter = serializationPresenter;
            _functionRepository = functionRepository;
            _dateTimeProvider = dateTimeProvider;
            _functionBlockMetaDataRepository = functionBlockMetaDataRepository;
            _functionBlockMinRequiredVersionService = functionBlockMinRequiredVersionService ??
                                                      throw new ArgumentNullException(nameof(
                                                          functionBlockMinRequiredVersionService));
            _generateInOutsMetaDataService = generateInOutsMetaDataService ?? throw new ArgumentNullException(nameof(generateInOutsMetaDataService));
        }

        public async Task<ExportToFileCommandResult> Handle(ExportStProgramElementCommand command)
        {
            // A block id that the repository cannot resolve stops the export here, before any
            // dialog is shown.
            var functionBlock = _functionBlockRepo.LoadByUniqueId(command.StProgramElementUId) ??
                                throw new InvalidOperationException();

            // The save dialog comes before the verification below, so a block with compilation
            // errors still prompts for a path and only then fails.
            var destinationPath = _serializationPresenter.ShowSaveFileDialog(Properties.Resources.String18,
                Properties.Resources.FileDialog_FunctionBlockFiles + " (*.fbst)|*.fbst");

            var compilationUnitErrorsResult =
                _stContextProcessor.Handle(
                    new VerifyCompilationUnitBeforeExportingCommand(
                        functionBlock.UniqueId)).ThrowIfCommandExecutedWithException()
                    .As<VerifyCompilationUnitBeforeExportingResult>();

            // One unit with errors is enough to stop the whole export, and the thrown message
            // carries no list of the failing units.
            if (compilationUnitErrorsResult.CompilationUnitsWithErrors.Any())
            {
                throw new InvalidOperationException(
                    Properties.Resources.Exporting_StComponentsContainErrors);
            }

            var functionBlockMetaData = _functionBlockMetaDataRepository
                                            .LoadByFunctionBlockUId(functionBlock.UniqueId) ??
                                        throw new InvalidOperationException();

            var description = functionBlockMetaData.MetaData.Description;

            // An empty or whitespace description is replaced by a single space, so "" and "   "
            // both become " " and the element never gets a blank description.
            var element = StFunctionBlockElement.Create(functionBlock.Name,
                string.IsNullOrWhiteSpace(description) ? " " : description, functionBlock.UniqueId,
                StFunctionBlockElementDirectorFactory.Create(functionBlock),
                functionBlock.ApiModificationId);

            var screenshot = _generateElementScreenshot.Generate(element, functionBlock.Name, string.Empty);

            // ToList runs the lazy metadata generator once; without it each of the four Select
            // projections below would reload the block and its metadata and resolve display names
            // again.
            var inputsMetaData = _generateInOutsMetaDataService
                .CreateInputsMetaDataBy(functionBlock.UniqueId).ToList();

            var outputsMetaData = _generateInOutsMetaDataService
                .CreateOutputsMetaDataBy(functionBlock.UniqueId).ToList();

            // Inputs and outputs are split into parallel sequences taken from the same lists, so
            // index i in names, display names, types and array ranges describes one variable. Only
            // whether a password is set is passed on, and the provider's current time stamps the
            // export.
            var extensionProgramElementMetaData = new ExtensionProgramElementMetaData(functionBlock.Name,
                functionBlock.Password.IsDefined, functionBlock.CreationDateTime, _dateTimeProvider.GetCurrentDateTime(),
                inputsMetaData.Select(metaData => metaData.Name),
                inputsMetaData.Select(metaData => metaData.DisplayName),
                inputsMetaData.Select(metaData => metaData.Type),
                inputsMetaData.Select(metaData => metaData.ArrayRanges),
                outputsMetaData.Select(metaData => metaData.Name),
                outputsMetaData.Select(metaData => metaData.DisplayName),
                outputsMetaData.Select(metaData => metaData.Type),
                outputsMetaData.Select(metaData => metaData.ArrayRanges),
                screenshot,
                functionBlock.ModificationLabel);

            var stFunctionBlockMinRequiredVersion = _functionBlockMinRequiredVersionService.GetVersionBy(command.StProgramElementUId);
            
            // The nested id sequence is lazy, so the repository walk runs when the serializer
            // enumerates it; Distinct drops ids reached through more than one path and keeps the
            // first occurrence.
            return await _serializeProcessor.Handle(new SerializeStProgramElementCommand(
                command.StProgramElementUId,
                GetNestedElementIds(functionBlock.NestedInvokedElements).Distinct(), destinationPath,
                extensionProgramElementMetaData, stFunctionBlockMinRequiredVersion));
        }

        /// <summary>
        /// Yields ids depth first in pre-order: each id, then everything it invokes, then the next
        /// sibling. With roots [A, B] where A invokes C, the order is A, C, B. Both repositories
        /// are queried for every id, whatever kind of element it is.
        /// </summary>
        private IEnumerable<Guid> GetNestedElementIds(IEnumerable<Guid> nestedElementIds)
        {
            foreach (var nestedElementId in nestedElementIds)
            {
                yield return nestedElementId;

                var methodInvokeExpressionIds =
                    _functionBlockRepo.LoadNestedElementsByUniqueId(nestedElementId)
                        .Concat(_functionRepository.LoadNestedFunctionsByUniqueId(nestedElementId));

                foreach (var nested in GetNestedElementIds(methodInvokeExpressionIds))
                {
                    yield return nested;
                }
            }
        }
    }
}
