/*
 * Exports one ST function to a .fst file and acts as a link in a chain of export handlers. When
 * the id does not belong to a function, the command goes to the optional next handler, and with no
 * next handler the export throws. For a function the steps are the same as for blocks: choose a
 * path, verify the compilation units, build a preview element, a screenshot and input/output
 * metadata. Everything then goes to the serialization processor with the nested function ids and
 * the minimum required version. The nested walk here follows the function repository only.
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
    using DomainLayer.SchemeModels.Elements;
    using DomainLayer.ElementBuilders;
    using BoundaryObjects;

    /// <summary>
    /// Экспортирующий обработчик, который выполняет экспорт функций. 
    /// </summary>
    internal class ExportFunctionToFileService : IExportToFileProcessor<ExportStProgramElementCommand>
    {
        private readonly IFunctionRepository _functionRepository;
        /// <summary>
        /// Optional successor; when it is not injected it stays null and this handler becomes the
        /// end of the chain.
        /// </summary>
        private readonly IExportToFileProcessor<ExportStProgramElementCommand> _next;
        private readonly IGenerateElementScreenshot _generateElementScreenshot;

        private readonly IExportToFileProcessor<SerializeStProgramElementCommand> _serializeFunctionProcessor;
        private readonly ICommandProcessor _stContextProcessor;
        private readonly ISerializationPresenter _serializationPresenter;

        private readonly IDateTimeProvider _dateTimeProvider;

        private readonly IFunctionMetaDataRepository _functionMetaDataRepository;

        private readonly IGetCodeElementMinRequiredVersionService _functionMinRequiredVersionService;
        private readonly IGenerateInOutsMetaDataService _generateInOutsMetaDataService;

        public ExportFunctionToFileService(IFunctionRepository functionRepository,
            IGenerateElementScreenshot generateElementScreenshot,
            IExportToFileProcessor<SerializeStProgramElementCommand> serializeFunctionProcessor,
            ICommandProcessor stContextProcessor, ISerializationPresenter serializationPresenter,
            IDateTimeProvider dateTimeProvider,
            IFunctionMetaDataRepository functionMetaDataRepository,
            IGetCodeElementMinRequiredVersionService functionMinRequiredVersionService,
            IGenerateInOutsMetaDataService generateInOutsMetaDataService,
            IExportToFileProcessor<ExportStProgramElementCommand> next = default)
        {
            _functionRepository = functionRepository;
            _generateElementScreenshot = generateElementScreenshot;
            _serializeFunctionProcessor = serializeFunctionProcessor;
            _stContextProcessor = stContextProcessor;
            _serializationPresenter = serializationPresenter;
            _dateTimeProvider = dateTimeProvider;
            _functionMetaDataRepository = functionMetaDataRepository;

            _functionMinRequiredVersionService = functionMinRequiredVersionService ??
                                                 throw new ArgumentNullException(nameof(functionMinRequiredVersionService));
            _generateInOutsMetaDataService = generateInOutsMetaDataService ?? throw new ArgumentNullException(nameof(generateInOutsMetaDataService));
            
            _next = next;
        }

        public async Task<ExportToFileCommandResult> Handle(ExportStProgramElementCommand command)
        {
            var function = _functionRepository.LoadByUniqueId(command.StProgramElementUId);

            // Only a missing function delegates to the next handler; a function that exists but
            // lacks metadata or fails verification throws below and is not passed on.
            if (function == default)
            {
                if (_next == default)
                {
                    throw new InvalidOperationException();
                }

                return await _next.Handle(command);
            }

            // The filter pairs a localized label with the *.fst pattern in the dialog's
            // label|pattern format.
            var destinationPath = _serializationPresenter.ShowSaveFileDialog(Properties.Resources.String18,
                Properties.Resources.FileDialog_FunctionFiles + " (*.fst)|*.fst");

            var compilationUnitErrorsResult =
                _stContextProcessor.Handle(
                    new VerifyCompilationUnitBeforeExportingCommand(
                        function.UniqueId)).ThrowIfCommandExecutedWithException()
                    .As<VerifyCompilationUnitBeforeExportingResult>();

            // Any unit with errors stops the export with the localized message, after the user has
            // already picked a path.
            if (compilationUnitErrorsResult.CompilationUnitsWithErrors.Any())
            {
                throw new InvalidOperationException(Properties.Resources.Exporting_StComponentsContainErrors);
            }

            // Metadata supplies the description and must exist; without it the function cannot be
            // exported.
            var functionMetaData = _functionMetaDataRepository
                                       .LoadByFunctionUId(function.UniqueId) ??
                                   throw new InvalidOperationException();

            var description = functionMetaData.MetaData.Description;

            // An empty or whitespace description becomes a single space, so "" turns into " " and
            // the element never gets a blank description.
            var element = StFunctionElement.Create(function.Name,
                              string.IsNullOrWhiteSpace(description) ? " " : description, function.UniqueId,
                              StFunctionElementDirectorFactory.Create(function),
                              function.ApiModificationId);

            var screenshot = _generateElementScreenshot.Generate(element, function.Name, string.Empty);

            // ToList runs the lazy metadata generator once instead of once for every Select
            // projection below.
            var inputsMetaData = _generateInOutsMetaDataService
                .CreateInputsMetaDataBy(function.UniqueId).ToList();

            var outputsMetaData = _generateInOutsMetaDataService
                .CreateOutputsMetaDataBy(function.UniqueId).ToList();

            // Parallel sequences come from the same lists, so position i in every input sequence,
            // and likewise in every output sequence, describes one variable. Only the password-set
            // flag is passed, and the provider's current time stamps the export.
            var extensionProgramElementMetaData = new ExtensionProgramElementMetaData(function.Name,
                function.Password.IsDefined, function.CreationDateTime,
                _dateTimeProvider.GetCurrentDateTime(),
                inputsMetaData.Select(metaData => metaData.Name),
                inputsMetaData.Select(metaData => metaData.DisplayName),
                inputsMetaData.Select(metaData => metaData.Type),
                inputsMetaData.Select(metaData => metaData.ArrayRanges),
                outputsMetaData.Select(metaData => metaData.Name),
                outputsMetaData.Select(metaData => metaData.DisplayName),
                outputsMetaData.Select(metaData => metaData.Type),
                outputsMetaData.Select(metaData => metaData.ArrayRanges),
                screenshot,
                function.ModificationLabel);

            var stFunctionMinRequiredVersion = _functionMinRequiredVersionService.GetVersionBy(command.StProgramElementUId);
            
            // The nested ids are enumerated lazily by the serializer; Distinct keeps the first
            // occurrence of a function reached through several call paths.
            return await _serializeFunctionProcessor.Handle(new SerializeStProgramElementCommand(
                command.StProgramElementUId, GetNestedElementIds(function.NestedInvokedFunctions).Distinct(),
                destinationPath, extensionProgramElementMetaData, stFunctionMinRequiredVersion));
        }

        /// <summary>
        /// Pre-order depth-first walk through functions only: for roots [F1, F2] where F1 calls F3
        /// and F3 calls F4, it yields F1, F3, F4, F2.
        /// </summary>
        private IEnumerable<Guid> GetNestedElementIds(IEnumerable<Guid> nestedElementIds)
        {
            foreach (var nestedElementId in nestedElementIds)
            {
                yield return nestedElementId;

                var nestedElementIdsTemp =
                    _functionRepository.LoadNestedFunctionsByUniqueId(nestedElementId);

                foreach (var nested in GetNestedElementIds(nestedElementIdsTemp))
                {
                    yield return nested;
                }
            }
        }
    }
}
