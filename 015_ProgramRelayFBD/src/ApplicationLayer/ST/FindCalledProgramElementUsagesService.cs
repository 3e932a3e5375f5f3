/*
 * Builds the list of places where an ST function or function block is used, as usage entries that
 * each carry a command to go to that place. The four public methods differ only in the command
 * sent to the ST context processor, a plain usage query or one that begins observation, and pass
 * it to one of two private iterators. Each iterator first yields matching elements on the scheme
 * document's active layer, then asks the processor for code usages and yields one entry per usage.
 * Both iterators are lazy, so no lookup, processor call or exception happens until the result is
 * enumerated.
 */
using CommandProcessor;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.DomainLayer.ST;
using STContext.Messages;
using STContext.Messages.CommandResults;
using STContext.Messages.Commands;
using ProgramRelayFBD.Properties;
using Function = ProgramRelayFBD.DomainLayer.ST.Function;

namespace ProgramRelayFBD.ApplicationLayer.ST
{
    internal class FindCalledProgramElementUsagesService : IFindCalledProgramElementUsagesService
    {
        private readonly ICommandProcessor _stContextProcessor;
        private readonly IMainPresenter _mainPresenter;
        private readonly IFunctionRepository _functionRepo;
        private readonly IFunctionBlockRepository _functionBlockRepo;
        private readonly IEditCalledProgramElementService _editCalledProgramElementService;

        public FindCalledProgramElementUsagesService(
            ICommandProcessor stContextProcessor,
            IMainPresenter mainPresenter,
            IFunctionRepository functionRepo,
            IFunctionBlockRepository functionBlockRepo,
            IEditCalledProgramElementService editCalledProgramElementService)
        {
            _stContextProcessor = stContextProcessor ?? throw new ArgumentNullException(nameof(stContextProcessor));
            _mainPresenter = mainPresenter;
            _functionRepo = functionRepo;
            _functionBlockRepo = functionBlockRepo;
            _editCalledProgramElementService = editCalledProgramElementService;
        }

        public IEnumerable<UsageData> FindByFunction(Function function, DrawingDocument projectDocument)
        {
            return FindFunctionUsages(function, projectDocument, new GetFunctionUsagesCommand(function.UniqueId));
        }

        public IEnumerable<UsageData> FindByFunctionBlock(FunctionBlock functionBlock, DrawingDocument projectDocument)
        {
            return FindFunctionBlockUsages(functionBlock, projectDocument, new GetFunctionBlockUsagesCommand(functionBlock.UniqueId));
        }

        /// <summary>
        /// Same search as FindByFunction, except that the command sent to the processor begins
        /// observation of the function's usages instead of querying them once.
        /// </summary>
        public IEnumerable<UsageData> FindFunctionUsageForObservation(Function function, DrawingDocument projectDocument)
        {
            return FindFunctionUsages(function, projectDocument, new BeginObserveFunctionUsagesCommand(function.UniqueId));
        }

        public IEnumerable<UsageData> FindFunctionBlockUsageForObservation(FunctionBlock functionBlock, DrawingDocument projectDocument)
        {
            return FindFunctionBlockUsages(functionBlock, projectDocument, new BeginObserveFunctionBlockUsagesCommand(functionBlock.UniqueId));
        }

        /// <summary>
        /// Scheme entries are yielded before the processor is called, so a caller that stops
        /// enumerating early never sends getUsagesCommand.
        /// </summary>
        private IEnumerable<UsageData> FindFunctionUsages(
            Function function,
            DrawingDocument projectDocument,
            Command getUsagesCommand)
        {
            // Nodes are sorted by their display text and kept only when their FunctionUId equals
            // the function's id; each entry is titled by the document title and element text, and
            // its command scrolls to the element through the main presenter.
            var funcElements = projectDocument
                .ActiveLayer.Nodes
                .OfType<StFunctionElement>()
                .OrderBy(item => item.ToString())
                .Where(item => Equals(item.FunctionUId, function.UniqueId))
                .Select(item => new UsageData(
                    new[] { projectDocument.Title, item.ToString() },
                    new ShowFunctionUsageOnSchemeCommand(item, projectDocument,
                        new ScrollToElementCommandProcessor(_mainPresenter))
                ));

            foreach (var usage in funcElements)
                yield return usage;

            // A failed command surfaces here as an exception during enumeration, after the scheme
            // entries have already reached the caller; the result is read as GetUnitUsagesResult.
            var result = _stContextProcessor
                .Handle(getUsagesCommand)
                .ThrowIfCommandExecutedWithException()
                .As<GetUnitUsagesResult>();

            // Each usage is paired with its highlighted code fragment so the loop below can use
            // both.
            var usages = result.Usages
                .Select(item => new
                {
                    Item = item,
                    CodeFragment = FormatUnitUsage(item)
                });

            foreach (var arg in usages)
            {
                var usage = arg.Item;
                var codeFragment = arg.CodeFragment;
                // The unit that contains the usage is looked up first as a function; if no
                // function has that id it must be a function block, and finding neither throws
                // InvalidOperationException.
                var funcUsage = _functionRepo.LoadByUniqueId(usage.UnitUId);
                if (funcUsage != null)
                {
                    // Both branches pass the searched function's id to FromFunctionUsage; only the
                    // command class and the group heading differ.
                    var command = ShowUsageInOtherFunctionCommand.FromFunctionUsage(
                        StContextTranslator.FromFunction(usage), function.UniqueId, _stContextProcessor,
                        _mainPresenter, _editCalledProgramElementService);
                    yield return new UsageData(
                        new[] { Resources.Usages_StFunctions, $"{funcUsage.Name}[line {usage.LineNumber}, pos {usage.LinePosition}]: {codeFragment}" },
                        command);
                }
                else
                {
                    var funcBlockUsage = _functionBlockRepo.LoadByUniqueId(usage.UnitUId);
                    if (funcBlockUsage == null) throw new InvalidOperationException();
                    var command = ShowUsageInOtherFunctionBlockCommand.FromFunctionUsage(
                        StContextTranslator.FromFunction(usage), function.UniqueId, _stContextProcessor,
                        _mainPresenter, _editCalledProgramElementService);
                    yield return new UsageData(
                        new[] { Resources.Usages_StFunctionBlocks, $"{funcBlockUsage.Name}[line {usage.LineNumber}, pos {usage.LinePosition}]: {codeFragment}" },
                        command);
                }
            }
        }

        private IEnumerable<UsageData> FindFunctionBlockUsages(
            FunctionBlock functionBlock,
            DrawingDocument projectDocument,
            Command getUsagesCommand)
        {
            // Same pattern as the function search, matching on FunctionBlockUId instead.
            var funcBlockElements = projectDocument
                .ActiveLayer.Nodes
                .OfType<StFunctionBlockElement>()
                .OrderBy(item => item.ToString())
                .Where(item => Equals(item.FunctionBlockUId, functionBlock.UniqueId))
                .Select(item => new UsageData(
                    new[] { projectDocument.Title, item.ToString() },
                    new ShowFunctionBlockUsageOnSchemeCommand(item, projectDocument,
                        new ScrollToElementCommandProcessor(_mainPresenter))
                ));

            foreach (var usage in funcBlockElements)
                yield return usage;

            var result = _stContextProcessor
                .Handle(getUsagesCommand)
                .ThrowIfCommandExecutedWithException()
                .As<GetUnitUsagesResult>();

            var usages = result.Usages
                .Select(item => new
                {
                    Item = item,
                    CodeFragment = FormatUnitUsage(item)
                });
            foreach (var arg in usages)
            {
                var usage = arg.Item;
                var codeFragment = arg.CodeFragment;
                // Only function blocks are looked up here; a usage whose unit is not a function
                // block ends enumeration with NotSupportedException.
                var funcBlockUsage = _functionBlockRepo.LoadByUniqueId(usage.UnitUId);
                if (funcBlockUsage != null)
                {
                    var command = ShowUsageInOtherFunctionBlockCommand.FromFunctionBlockUsage(
                        StContextTranslator.FromFunctionBlock(usage), functionBlock.UniqueId, _stContextProcessor,
                        _mainPresenter, _editCalledProgramElementService);
                    yield return new UsageData(
                        new[] { Resources.Usages_StFunctionBlocks, $"{funcBlockUsage.Name}[line {usage.LineNumber}, pos {usage.LinePosition}]: {codeFragment}" },
                        command);
                }
                else
                {
                    throw new NotSupportedException();
                }
            }
        }

        /// <summary>
        /// Wraps the used name in bold tags and trims spaces and tabs from both ends. The closing
        /// tag is inserted first so that inserting the opening tag does not shift the end index.
        /// With Text "  x := F(a);", LinePosition 7 and Length 1, the result is "x :=
        /// &lt;b&gt;F&lt;/b&gt;(a);".
        /// </summary>
        private static string FormatUnitUsage(CompilationUnitUsage usage)
        {
            try
            {
                return usage.Text
                    .Insert(usage.LinePosition + usage.Length, "</b>")
                    .Insert(usage.LinePosition, "<b>")
                    .Trim(new[] { ' ', '\t' });
            }
            catch (ArgumentOutOfRangeException)
            {
                return usage.Text;
            }
        }
    }
}
