/*
 * HandleCommand dispatches each command against a ProgramUnits store and a lazily built
 * CompilationModule; the store is both the source repository and the analysed-unit collection of
 * the editors. Every source change goes through Changed, which re-analyses all units, drops the
 * compiled module and refreshes the open editors' errors; compiling, simulating and usage queries
 * then read the new analysis. Simulation keeps two kinds of state: a variables repository for the
 * program simulation, renewed on each program compile, and one standalone instance per block. Each
 * standalone instance is built when first needed and dropped on reset or on return to editor mode.
 * The processor also serves as the output adapter and the switch service for the editors it
 * builds.
 */
using System.ComponentModel.Composition;
using CommandProcessor;
using CommunityToolkit.Mvvm.Messaging;
using Jalmenex.STEditor.ApplicationLayer;
using Jalmenex.STEditor.ApplicationLayer.Simulation;
using Jalmenex.STEditor.Editor;
using Jalmenex.STEditor.Infrastructure.Adapters.Converters;
using Jalmenex.STEditor.Infrastructure.Adapters.Simulation;
using Jalmenex.STLanguage.Application.BoundaryObjects;
using Jalmenex.STLanguage.Application.Compilation;
using Jalmenex.STLanguage.Domain.Compilation;
using Jalmenex.STLanguage.Domain.Documentation;
using Jalmenex.STLanguage.Domain.SyntaxTree;
using Jalmenex.STLanguage.Domain.SyntaxTree.Symbols;
using Jalmenex.STLanguage.Infrastructure.Adapters.Simulation;
using StParser;
using StParser.Types;
using STContext.Messages;
using STContext.Messages.CommandResults;
using STContext.Messages.Commands;
using STContext.Messages.Events;
using FunctionBlockTemplate = Jalmenex.STLanguage.Domain.Compilation.FunctionBlockTemplate;
using SimulationVariable = STContext.Messages.SimulationVariable;
using Variable = Jalmenex.STLanguage.Domain.SyntaxTree.Variable;

namespace Jalmenex.STEditor.Infrastructure.Adapters;

/// <summary>
/// The ST module as the program loads it under the contract "STModule": it keeps the sources of
/// the functions and function blocks, their editors, their compiled code and the simulated
/// instances, answers the commands of the ST side and tells the program what changed through the
/// event aggregator. The logic processor hears when an editor opened during the simulation has to
/// be shown in simulation mode.
/// </summary>
[Export(typeof(ICommandProcessor))]
public sealed class StModuleProcessor : BaseCommandProcessor, IOutputAdapter, ISwitchEditorToSimulationModeService
{
    /// <summary>
    /// Both imports below use this name, so it must match the contract the logic processor and the
    /// event aggregator are exported under.
    /// </summary>
    private const string ContractName = "STModule";
    /// <summary>
    /// Instance id of a block stepped on its own. Its variables are looked up under this id, and
    /// nested instances take ids counted up from it.
    /// </summary>
    private const int StandaloneInstanceId = 1;

    /// <summary>
    /// The documentation of the units is not read from their sources.
    /// </summary>
    private static readonly STLanguage.Domain.Documentation.FunctionDocumentation _emptyFunctionDocumentation = new(string.Empty, string.Empty, string.Empty, string.Empty);
    private static readonly FunctionBlockTemplateDocumentation _emptyFunctionBlockDocumentation = new(string.Empty, string.Empty, string.Empty);

    private readonly ICommandProcessor _logicCommandProcessor;
    private readonly IEventAggregator _eventAggregator;
    /// <summary>
    /// One store fills three roles: editor source repository, unit collection and unit repository.
    /// New analyses replace its contents, while the reference itself stays fixed.
    /// </summary>
    private readonly ProgramUnits _units = new();
    private readonly EditorPresenterManager _editors;
    /// <summary>
    /// Shared with the view model factory, whose view models report fixing and unfixing here;
    /// MakeSimulationStep reads the user values and the fixed flags back from it.
    /// </summary>
    private readonly UpdateSimulationVariableService _userValues = new();
    /// <summary>
    /// Not readonly: CompileProgramCommand replaces it, so each program simulation starts from
    /// empty variables.
    /// </summary>
    private SimulationVariablesRepository _simulationVariables = new();
    /// <summary>
    /// Standalone block instances keyed by the template's source file id. An entry lives until
    /// ResetSimulationCommand for that file or SwitchToEditorModeCommand.
    /// </summary>
    private readonly Dictionary<string, SimulationVariablesRepository> _standaloneInstances = new();
    /// <summary>
    /// Ids whose usages the program observes; while any are present, Changed publishes
    /// UnitUsageChangedEvent.
    /// </summary>
    private readonly HashSet<Guid> _observedUnits = new();
    /// <summary>
    /// Null until Compilation is read, and null again after each Changed.
    /// </summary>
    private CompilationModule _compilation;

    [ImportingConstructor]
    public StModuleProcessor(
        [Import(ContractName)] ICommandProcessor logicCommandProcessor,
        [Import(ContractName)] IEventAggregator eventAggregator)
    {
        _logicCommandProcessor = logicCommandProcessor;
        _eventAggregator = eventAggregator;
        // The manager and the navigator share one presenter collection, so a presenter the
        // navigator opens is one the manager knows.
        var presenters = new EditorPresenterCollection();
        var factory = new EditorPresenterFactory(_units, new EditorScaleStore(), this);
        var viewModels = new SimulationVariableViewModelFactory(_userValues, new TimeValueConverter(), new DateTimeValueConverter());
        // _units fills two of the manager's parameters. The processor is passed as the output
        // adapter, so editor notifications come back through its IOutputAdapter methods.
        _editors = new EditorPresenterManager(_units, factory, _units, viewModels, presenters,
            new EditorModeSourceCodeNavigator(presenters, _units, factory), this, WeakReferenceMessenger.Default);
    }

    /// <summary>
    /// Compiled on first use after each change of the sources.
    /// </summary>
    private CompilationModule Compilation => _compilation ??= new CompilationModule(_units.Units);

    /// <summary>
    /// Commands are matched by type, top to bottom; an unknown command throws
    /// UnhandledCommandException.
    /// </summary>
    protected override CommandResult HandleCommand(Command command)
    {
        switch (command)
        {
            case InitializeProgramCommand initialize:
                return InitializeProgram(initialize);
            case AddUnitsCommand add:
                // A document whose id is already stored replaces the old source. Changed then
                // re-analyses every unit, so calls between the new units resolve.
                AddUserUnits(add.Functions.Concat(add.FunctionBlocks));
                Changed();
                return SuccessfulResult.Instance;
            case InitializeFunctionsCommand _:
                // The functions come with their sources in InitializeProgramCommand; a description
                // alone gives nothing to compile.
                return SuccessfulResult.Instance;
            case CreateFunctionCommand _:
                // The generated name serves as the function header and as the target of the return
                // assignment.
                var function = CreateUnit("Function", name => $"FUNCTION {name} : BOOL;\nVAR_INPUT\n    Input1 : BOOL;\nEND_VAR\n    {name} := Input1;\nEND_FUNCTION\n");
                // Published after CreateUnit has analysed the new source, because ToFunction reads
                // the unit data from that analysis.
                _eventAggregator.Publish(new FunctionCreatedEvent(ToFunction(function.Id), function.Code));
                return new CreateFunctionResult(function.Id, function.Editor, function.Code, function.Name);
            case CreateFunctionBlockCommand _:
                var block = CreateUnit("FunctionBlock", name =>
                    $"FUNCTION_BLOCK {name}\nVAR_INPUT\n    Input1 : BOOL;\nEND_VAR\nVAR_OUTPUT\n    Output1 : BOOL;\nEND_VAR\n    Output1 := Input1;\nEND_FUNCTION_BLOCK\n");
                _eventAggregator.Publish(new FunctionBlockCreatedEvent(ToFunctionBlock(block.Id), block.Code));
                return new CreateFunctionBlockResult(block.Id, block.Editor, block.Code, block.Name);
            case OpenFunctionCommand open:
                return new OpenFunctionResult(open.FunctionId, Open(open.FunctionId,
                    open.StartSelectionLineNumber, open.StartSelectionColumnNumber, open.EndSelectionLineNumber, open.EndSelectionColumnNumber));
            case OpenFunctionBlockCommand open:
                return new OpenFunctionBlockResult(open.FunctionBlockId, Open(open.FunctionBlockId,
                    open.StartSelectionLineNumber, open.StartSelectionColumnNumber, open.EndSelectionLineNumber, open.EndSelectionColumnNumber));
            case SaveFunctionCommand save:
                // Saving runs the editor's edit-completed command, the same step Undo and Redo run
                // after changing the text.
                _editors.GetEditorPresenter(save.FunctionId.ToString()).EditorViewModel.EditionCompletedCommand.Execute(null);
                return SuccessfulResult.Instance;
            case AnalizeFunctionCommand analize:
                // Reads the errors of the last analysis; nothing is re-analysed here.
                var errors = (_units.GetUnit(analize.FunctionId.ToString()) ?? throw new InvalidOperationException()).Errors;
                _editors.UpdateErrors(errors, analize.FunctionId.ToString());
                // The editor gets all the errors first, but only the first is thrown, as a
                // ParsingException naming the unit and the position.
                return errors.Any() ? throw ToException(errors.First()) : SuccessfulResult.Instance;
            case UndoCommand undo:
                return Undo(undo.FunctionId.ToString());
            case RedoCommand redo:
                return Redo(redo.FunctionId.ToString());
            case NavigateCommand navigate:
                var selection = navigate.SelectionPosition;
                // The navigation result is ignored: a file with no compilation unit is skipped,
                // and the command still succeeds.
                _editors.TryNavigateTo(new STLanguage.Application.BoundaryObjects.NavigationData(selection.StartSelectionLineNumber,
                    selection.StartSelectionColumnNumber, selection.EndSelectionLineNumber, selection.EndSelectionColumnNumber), navigate.UnitUid.ToString());
                return SuccessfulResult.Instance;
            case ShowFunctionUsageCommand show:
                return ShowUsage(show.Usage);
            case ShowFunctionBlockUsageCommand show:
                return ShowUsage(show.Usage);
            case GetFunctionUsagesCommand usages:
                return new GetUnitUsagesResult(FindUsages(usages.FunctionId));
            case GetFunctionBlockUsagesCommand usages:
                return new GetUnitUsagesResult(FindUsages(usages.FunctionBlockId));
            case BeginObserveFunctionUsagesCommand observe:
                // A HashSet, so observing the same id twice keeps one entry, and one EndObserve
                // removes it.
                _observedUnits.Add(observe.FunctionId);
                return new GetUnitUsagesResult(FindUsages(observe.FunctionId));
            case BeginObserveFunctionBlockUsagesCommand observe:
                _observedUnits.Add(observe.FunctionBlockId);
                return new GetUnitUsagesResult(FindUsages(observe.FunctionBlockId));
            case EndObserveFunctionUsagesCommand end:
                _observedUnits.Remove(end.FunctionId);
                return SuccessfulResult.Instance;
            case RemoveFunctionCommand remove:
                return RemoveUnit(remove.FunctionId);
            case RemoveFunctionBlockCommand remove:
                return RemoveUnit(remove.FunctionBlockId);
            case VerifyCompilationUnitBeforeExportingCommand verify:
                // Returns the ids of every unit among the one to export and those it invokes,
                // directly or indirectly, that has errors; an empty list means none has errors.
                return new VerifyCompilationUnitBeforeExportingResult(GetNeededUnits(verify.SourceFileId.ToString())
                    .Where(id => _units.GetUnit(id).Errors.Any()).Select(Guid.Parse));
            case CompileAllFunctionsCommand _:
                // Only units declaring functions are compiled, and a unit for which the module
                // yields no network is left out rather than failing.
                return new CompileAllFunctionsResult(_units.Units
                    .Where(unit => unit.Functions.Any())
                    .Select(unit => Compilation.GetNetwork(unit.SourceFileId))
                    .Where(network => network != null)
                    .Select(network => new CompiledFunction(Guid.Parse(network.SourceFile), network.Emit(),
                        network.ProgramNetwork.Number, network.StackSize)));
            case CompileProgramCommand _:
                // Reset before the error check, so even a failed compile discards the previous
                // simulation state.
                _simulationVariables = new SimulationVariablesRepository();
                // The first unit in addition order that has any error stops the whole compile.
                var unitWithErrors = _units.Units.FirstOrDefault(unit => unit.Errors.Any());
                return unitWithErrors != null
                    ? throw ToException(unitWithErrors.Errors.First())
                    : new CompileProgramResult(Compilation.Networks.Select(Translator.To));
            case SimulateFunctionCommand simulate:
                return new SimulateFunctionResult(simulate.FunctionId,
                    Compilation.SimulateFunction(simulate.FunctionId.ToString(), simulate.Stack, simulate.CurrentTime, simulate.CurrentDateTime));
            case SimulateFunctionBlockCommand simulate:
                return SimulateFunctionBlock(simulate);
            case MakeSimulationStepCommand step:
                return MakeSimulationStep(step);
            case ResetSimulationCommand reset:
                // With the standalone instance dropped, the next step or switch rebuilds it from
                // the default values.
                _standaloneInstances.Remove(reset.SourceFileId.ToString());
                // Only an open editor shows values; a closed one gets its values when it is opened
                // in simulation mode.
                if (_editors.GetOpenEditorCompilationUnitIds().Contains(reset.SourceFileId.ToString()))
                    _editors.ResetDisplayedVariableValues(reset.SourceFileId.ToString());
                return SuccessfulResult.Instance;
            case SwitchToSimulationModeCommand _:
                return SwitchToSimulationMode();
            case SwitchToEditorModeCommand _:
                _editors.SwitchToEditorMode();
                // Cleared after the editors leave simulation mode, so a later simulation starts
                // every block from its defaults.
                _standaloneInstances.Clear();
                return SuccessfulResult.Instance;
            case LockEditorsCommand _:
                _editors.LockEditors();
                return SuccessfulResult.Instance;
            case UnlockEditorsCommand _:
                _editors.UnlockEditors();
                return SuccessfulResult.Instance;
            default:
                throw new UnhandledCommandException(command);
        }
    }

    private CommandResult InitializeProgram(InitializeProgramCommand command)
    {
        // ToList takes all the open ids before any editor is removed.
        _editors.GetOpenEditorCompilationUnitIds().ToList().ForEach(_editors.Remove);
        _units.Clear();
        AddUserUnits(command.Functions.Concat(command.FunctionBlocks));
        foreach (var document in command.SystemFunctions.Concat(command.SystemFunctionBlocks))
        {
            // System units get new random ids on every initialization, so their ids differ from
            // one load to the next.
            _units.Add(Guid.NewGuid().ToString(), document.SourceCode, true);
        }
        // A single analysis runs after user and system units are all added, so user code can call
        // system functions and instantiate system blocks.
        Changed();

        // Units lists only analysed units, in addition order, and Changed has just refreshed them.
        var systemUnits = _units.Units.Where(unit => _units.IsSystem(unit.SourceFileId)).ToArray();
        foreach (var unit in systemUnits.Where(unit => unit.Functions.Any()))
        {
            _eventAggregator.Publish(new SystemFunctionCreatedEvent(ToFunction(Guid.Parse(unit.SourceFileId))));
        }
        // Materialised once because the same block templates are both published here and returned
        // in the result.
        var standardFunctionBlocks = systemUnits.Where(unit => unit.FunctionBlockTemplate != null)
            .Select(unit => ToFunctionBlock(Guid.Parse(unit.SourceFileId))).ToArray();
        foreach (var block in standardFunctionBlocks)
        {
            _eventAggregator.Publish(new SystemFunctionBlockCreatedEvent(block));
        }

        var userUnits = _units.Units.Where(unit => !_units.IsSystem(unit.SourceFileId)).ToArray();
        // The result covers user units only: each with the units it invokes, then the function and
        // block metadata, then the system blocks.
        return new InitializeProgramResult(
            userUnits.Select(unit => new CompilationUnitWithInvocations(Guid.Parse(unit.SourceFileId),
                _units.GetInvokedUnits(unit.SourceFileId).Select(Guid.Parse))),
            userUnits.Where(unit => unit.Functions.Any()).Select(unit => ToFunction(Guid.Parse(unit.SourceFileId)).MetaData),
            userUnits.Where(unit => unit.FunctionBlockTemplate != null).Select(unit => ToFunctionBlock(Guid.Parse(unit.SourceFileId)).MetaData),
            standardFunctionBlocks);
    }

    private void AddUserUnits(IEnumerable<UserSourceDocument> documents)
    {
        foreach (var document in documents)
        {
            // Guid ids are stored as strings; the rest of the processor parses them back with
            // Guid.Parse.
            _units.Add(document.SourceFileId.ToString(), document.Document.SourceCode, false);
        }
    }

    /// <summary>
    /// The units are analysed again and compiled on next use; the open editors show the new errors.
    /// </summary>
    private void Changed()
    {
        _units.Analyze();
        // Dropping the module makes the next read of Compilation compile the re-analysed sources.
        _compilation = null;
        foreach (var id in _editors.GetOpenEditorCompilationUnitIds())
        {
            // An open editor whose id has no analysed unit gets an empty error list.
            _editors.UpdateErrors(_units.GetUnit(id)?.Errors ?? Enumerable.Empty<ProgramError>(), id);
        }
        if (_observedUnits.Any())
        {
            _eventAggregator.Publish(new UnitUsageChangedEvent());
        }
    }

    /// <summary>
    /// The new unit is named by the prefix and the first number that no unit's name has, and opens
    /// in its editor.
    /// </summary>
    private (Guid Id, object Editor, string Code, string Name) CreateUnit(string prefix, Func<string, string> template)
    {
        var names = _units.Units.Select(unit => _units.GetName(unit.SourceFileId)).ToArray();
        // Names are compared ignoring case: with Function1 and function2 taken, the new function
        // is Function3. Files that declare nothing give null names, which match no candidate.
        var name = Enumerable.Range(1, int.MaxValue).Select(number => prefix + number)
            .First(item => !names.Contains(item, StringComparer.OrdinalIgnoreCase));
        var id = Guid.NewGuid();
        var code = template(name);
        // Changed must run before Open, so the unit is analysed when its editor is made and when
        // its name and data are read.
        _units.Add(id.ToString(), code, false);
        Changed();
        return (id, Open(id, 0, 0, 0, 0), code, name);
    }

    /// <summary>
    /// The editor of the unit with its view; a selection starting at line 0 selects nothing.
    /// </summary>
    private object Open(Guid id, int startLine, int startColumn, int endLine, int endColumn)
    {
        var presenter = _editors.GetEditorPresenter(id.ToString());
        // The view is made once per presenter and reused on later opens.
        presenter.EditorView ??= CreateView(presenter);
        if (startLine > 0)
            presenter.NavigateTo(new STLanguage.Application.BoundaryObjects.NavigationData(startLine, startColumn, endLine, endColumn));
        return presenter.EditorView;
    }

    private static IEditorView CreateView(EditorPresenter presenter) => new EditorView(presenter.EditorViewModel);

    private CommandResult Undo(string sourceFileId)
    {
        var presenter = _editors.GetEditorPresenter(sourceFileId);
        // After undoing, the editor's edit-completed command runs as in SaveFunctionCommand, and
        // then both availability flags are published from the stack's new state.
        presenter.EditorText.UndoStack.Undo();
        presenter.EditorViewModel.EditionCompletedCommand.Execute(null);
        ((IOutputAdapter)this).NotifyOnUndoRedoChanged(sourceFileId, presenter.EditorText.UndoStack.CanUndo, presenter.EditorText.UndoStack.CanRedo);
        return SuccessfulResult.Instance;
    }

    private CommandResult Redo(string sourceFileId)
    {
        var presenter = _editors.GetEditorPresenter(sourceFileId);
        presenter.EditorText.UndoStack.Redo();
        presenter.EditorViewModel.EditionCompletedCommand.Execute(null);
        ((IOutputAdapter)this).NotifyOnUndoRedoChanged(sourceFileId, presenter.EditorText.UndoStack.CanUndo, presenter.EditorText.UndoStack.CanRedo);
        return SuccessfulResult.Instance;
    }

    private CommandResult ShowUsage(CompilationUnitUsage usage)
    {
        // The usage position is shifted by one for the navigation column, so a usage at position 4
        // of length 3 selects columns 5 to 8 on its line.
        var column = usage.LinePosition + 1;
        _editors.TryNavigateTo(new STLanguage.Application.BoundaryObjects.NavigationData(usage.LineNumber, column, usage.LineNumber, column + usage.Length),
            usage.UnitUId.ToString());
        return SuccessfulResult.Instance;
    }

    /// <summary>
    /// Where the other units call the function, or declare instances of the block, with the text of
    /// the line.
    /// </summary>
    private IEnumerable<CompilationUnitUsage> FindUsages(Guid unitId)
    {
        var id = unitId.ToString();
        var name = _units.GetName(id);
        // The name check inside Where makes a file that declares nothing yield no usages, instead
        // of searching for a null name.
        return _units.Units.Where(unit => name != null && unit.SourceFileId != id)
            .SelectMany(unit => unit.FindUsages(name))
            .Select(symbol => Translator.To(symbol, GetLine(symbol)))
            .ToArray();
    }

    /// <summary>
    /// Symbol lines count from 1. Splitting on '\n' and trimming '\r' handles both line endings.
    /// The symbol's file has to be stored for this lookup.
    /// </summary>
    private string GetLine(ISymbol symbol) =>
        _units.LoadByFileId(symbol.ParentSourceFileId).Code.Split('\n')[symbol.Line - 1].TrimEnd('\r');

    private CommandResult RemoveUnit(Guid unitId)
    {
        var id = unitId.ToString();
        var name = _units.GetName(id);
        // The same usage search as FindUsages; a unit that another unit still uses is kept, and
        // the ids of the users are returned instead.
        var users = _units.Units.Where(unit => name != null && unit.SourceFileId != id && unit.FindUsages(name).Any())
            .Select(unit => Guid.Parse(unit.SourceFileId)).ToArray();
        if (users.Any())
            return new FunctionUsedErrorResult(users);

        _units.Remove(id);
        // The editor is removed before Changed, so refreshing the errors of open editors does not
        // reach it.
        _editors.Remove(id);
        Changed();
        return SuccessfulResult.Instance;
    }

    /// <summary>
    /// The unit and every unit it invokes, directly or through others.
    /// </summary>
    private IEnumerable<string> GetNeededUnits(string sourceFileId)
    {
        var needed = new List<string> { sourceFileId };
        // needed grows while it is walked, which makes this a breadth-first walk. The Contains
        // check stops cycles: A invoking B, which invokes A, gives [A, B].
        for (var i = 0; i < needed.Count; i++)
        {
            needed.AddRange(_units.GetInvokedUnits(needed[i]).Where(id => !needed.Contains(id)).ToArray());
        }
        return needed;
    }

    private CommandResult SimulateFunctionBlock(SimulateFunctionBlockCommand command)
    {
        // Program simulation of a block instance uses the shared program variables and the current
        // compilation.
        var response = new SimulateFunctionBlockService(_simulationVariables, Compilation, _units).Simulate(new SimulateFunctionBlockRequest(
            command.Variables, command.TemplateFunctionBlockId.ToString(), command.InstanceId, command.CurrentTime, command.CurrentDateTime));
        // The response holds parallel arrays: element i of each describes one variable.
        return new SimulateFunctionBlockResult(
            response.VariableIndexes.Select((index, i) => new SimulationVariable(index, response.FunctionBlockInstanceIds[i],
                response.VariableValues[i], response.ElementTypeSizes[i], response.SourceFileIds[i])),
            Array.Empty<uint>());
    }

    private CommandResult SwitchToSimulationMode()
    {
        // Errors block the switch and come back as a result rather than being thrown, unlike in
        // CompileProgramCommand.
        var unitWithErrors = _units.Units.FirstOrDefault(unit => unit.Errors.Any());
        if (unitWithErrors != null)
            return new SwitchToSimulationModeErrorResult(Guid.Parse(unitWithErrors.SourceFileId), ToException(unitWithErrors.Errors.First()));

        // Reading the property compiles now, so the compile happens before any editor shows
        // simulated state.
        _ = Compilation;
        _editors.SwitchToSimulationMode(this);
        foreach (var id in _editors.GetOpenEditorCompilationUnitIds())
        {
            ShowSimulatedVariables(id);
        }
        return SuccessfulResult.Instance;
    }

    /// <summary>
    /// Runs one step of the unit on its own: a block on an instance kept until the simulation is
    /// reset, a function on the inputs the user entered. The open editor shows the new values.
    /// </summary>
    private CommandResult MakeSimulationStep(MakeSimulationStepCommand command)
    {
        var id = command.SourceFileId;
        var unit = _units.GetUnit(id) ?? throw new InvalidOperationException();
        // A unit for which the module produced no network cannot be stepped.
        if (Compilation.GetNetwork(id) == null)
            return new MakeSimulationStepErrorResult();

        var values = new Dictionary<string, byte[]>();
        if (unit.FunctionBlockTemplate is FunctionBlockTemplate template)
        {
            // Reused across steps, so block variables keep the values the previous step left.
            var instance = GetStandaloneInstance(template);
            foreach (var variable in template.Variables.OfType<FunctionBlockTemplateVariable>())
            {
                var stored = GetStandaloneVariable(instance, variable);
                // User values overwrite the instance before each step, and every other variable
                // keeps what the last step computed.
                if (IsSetByUser(id, variable) && _userValues.GetUserValue(id, variable.Name) is byte[] userValue)
                    stored.Value = userValue;
            }
            // The block runs on the standalone instance in place; its variables are then read back
            // as the values to display.
            Compilation.SimulateFunctionBlock(id, instance, StandaloneInstanceId, command.CurrentTime, command.CurrentDateTime);
            foreach (var variable in template.Variables.OfType<FunctionBlockTemplateVariable>())
            {
                values[variable.Name] = GetStandaloneVariable(instance, variable).Value;
            }
        }
        else
        {
            // Single throws when the file does not declare exactly one function.
            var function = unit.Functions.Single();
            foreach (var input in function.Parameters)
            {
                // An input the user never set is all zero bytes, as many as its type's size.
                values[input.Name] = _userValues.GetUserValue(id, input.Name) ?? new byte[StType.SizeOf(input.Type)];
            }
            // The stack is four zero bytes, then the inputs in reverse order: with inputs A of 1
            // byte and B of 4 bytes it is 4 zero bytes, B's 4 bytes, then A's byte.
            var stack = new byte[4].Concat(function.Parameters.Reverse().SelectMany(input => values[input.Name])).ToArray();
            // The return value is shown under the function's name, as ShowSimulatedVariables lists
            // it.
            values[function.Name] = Compilation.SimulateFunction(id, stack, command.CurrentTime, command.CurrentDateTime);
        }

        if (_editors.GetOpenEditorCompilationUnitIds().Contains(id))
            _editors.UpdateDisplayedVariableValues(new SimulationVariablesValueData(id, values.Keys, values.Values));
        return SuccessfulResult.Instance;
    }

    /// <summary>
    /// Looks a variable up by its template index under the standalone instance id.
    /// </summary>
    private static STLanguage.Domain.Simulation.SimulationVariable GetStandaloneVariable(SimulationVariablesRepository instance, FunctionBlockTemplateVariable variable) =>
        instance.LoadByIdentificator(new STLanguage.Domain.Simulation.FbVariableIdentificator(variable.Index, StandaloneInstanceId));

    /// <summary>
    /// The user's value of an input, or of a variable the user fixed, is taken before each step.
    /// </summary>
    private bool IsSetByUser(string sourceFileId, FunctionBlockTemplateVariable variable) =>
        _units.GetUnit(sourceFileId).FunctionBlockTemplate.InputVariables.Contains(variable) || _userValues.IsFixed(sourceFileId, variable.Name);

    /// <summary>
    /// The variables of the block's instance and of the instances nested in it, at their default
    /// values; each nested instance takes the next free id.
    /// </summary>
    private SimulationVariablesRepository GetStandaloneInstance(FunctionBlockTemplate template)
    {
        if (_standaloneInstances.TryGetValue(template.SourceFileId, out var instance))
            return instance;

        instance = new SimulationVariablesRepository();
        var nextInstanceId = StandaloneInstanceId;
        // Recursive: a block-instance variable stores the nested instance's id as its value, and
        // the nested block's variables are then stored under that id. For block A holding
        // instances of B and then C, A is 1 and B gets 2. B's own nested instances take 3 onward
        // before C's id is taken.
        void Add(FunctionBlockTemplate block, int instanceId)
        {
            foreach (var variable in block.Variables)
            {
                var value = variable is VariableAsFunctionBlockInstance
                    ? BitConverter.GetBytes(++nextInstanceId)
                    : Translator.To(variable.DefaultValue, variable.Type) ?? new byte[StType.SizeOf(variable.Type)];
                var index = variable is FunctionBlockTemplateVariable field ? field.Index : ((VariableAsFunctionBlockInstance)variable).Index;
                // The last size is the element size for arrays and the whole size otherwise.
                instance.Store(new STLanguage.Domain.Simulation.SimulationVariable(index, instanceId, value, variable.Type,
                    StType.SizeOf(variable.Type is ArrayType array ? array.ElementType : variable.Type), block.SourceFileId));
                // The nested template is found by type name, ignoring case, among all analysed
                // units; the first match is taken.
                if (variable is VariableAsFunctionBlockInstance)
                    Add(_units.Units.Select(unit => unit.FunctionBlockTemplate)
                        .First(item => item?.Name.Equals(variable.Type.Name, StringComparison.OrdinalIgnoreCase) == true), nextInstanceId);
            }
        }
        Add(template, StandaloneInstanceId);
        // Cached by the template's file id until a reset or the switch to editor mode.
        return _standaloneInstances[template.SourceFileId] = instance;
    }

    /// <summary>
    /// The editor shows the unit's variables with the values of its standalone simulation.
    /// </summary>
    private void ShowSimulatedVariables(string sourceFileId)
    {
        var unit = _units.GetUnit(sourceFileId);
        if (unit?.FunctionBlockTemplate is FunctionBlockTemplate template)
        {
            var instance = GetStandaloneInstance(template);
            var variables = template.Variables.OfType<FunctionBlockTemplateVariable>()
                .Select(variable => new SimulatedFbVariableData(variable.Name, variable.Name, variable.Type, GetStandaloneVariable(instance, variable).Value));
            _editors.ShowSimulationFbVariableElements(variables, Enumerable.Empty<ArrayElementTagData>(), sourceFileId);
        }
        else if (unit?.Functions.FirstOrDefault() is STLanguage.Domain.Function function)
        {
            // Functions keep no stored instance, so parameters, locals and the return value, named
            // after the function, all start as zero bytes.
            var variables = function.Parameters.Concat(function.LocalVariables)
                .Append(new Variable(function.Name, function.ReturnType, VariableScope.Private, null))
                .Select(variable => new SimulatedFunctionVariableData(variable.Name, variable.Name, variable.Type, new byte[StType.SizeOf(variable.Type)]));
            _editors.ShowSimulationFunctionVariableElements(variables, Enumerable.Empty<ArrayElementTagData>(), sourceFileId);
        }
    }

    private Function ToFunction(Guid id) =>
        Translator.ToFunction(new FunctionData(_units.GetUnitData(id.ToString()), _emptyFunctionDocumentation, null));

    private STContext.Messages.FunctionBlockTemplate ToFunctionBlock(Guid id) =>
        Translator.ToFunctionBlock(new FunctionBlockData(_units.GetUnitData(id.ToString()), _emptyFunctionBlockDocumentation, null));

    /// <summary>
    /// The first error of a unit, with its place; the message names the unit, the line and the
    /// column.
    /// </summary>
    private Exception ToException(ProgramError error) =>
        new ParsingException(error.Offset, error.Column, error.Line, error.Length,
            $"{_units.GetName(error.SourceFileId)} ({error.Line}, {error.Column}): {error.Message}");

    void IOutputAdapter.NotifyOnUndoRedoChanged(string unitUniqueId, bool canUndo, bool canRedo)
    {
        _eventAggregator.Publish(new AvailabilityOfUndoChangedEvent(Guid.Parse(unitUniqueId), canUndo));
        _eventAggregator.Publish(new AvailabilityOfRedoChangedEvent(Guid.Parse(unitUniqueId), canRedo));
    }

    void IOutputAdapter.RequestNavigationToFunction(string targetSourceUniqueId, ApplicationLayer.BoundaryObjects.NavigationData navigationData) =>
        _eventAggregator.Publish(new NavigationRequestToFunctionCreatedEvent(Guid.Parse(targetSourceUniqueId), ToMessage(navigationData)));

    void IOutputAdapter.RequestNavigationToFunctionBlock(string targetSourceUniqueId, ApplicationLayer.BoundaryObjects.NavigationData navigationData) =>
        _eventAggregator.Publish(new NavigationRequestToFunctionBlockCreatedEvent(Guid.Parse(targetSourceUniqueId), ToMessage(navigationData)));

    void IOutputAdapter.NotifyOnFunctionChanged(CompilationUnitData unitData) =>
        _eventAggregator.Publish(Translator.To(new FunctionData(unitData, _emptyFunctionDocumentation,
            _units.GetInvokedUnits(unitData.SourceFileId))));

    void IOutputAdapter.NotifyOnFunctionBlockChanged(CompilationUnitData unitData) =>
        _eventAggregator.Publish(Translator.To(new FunctionBlockData(unitData, _emptyFunctionBlockDocumentation,
            _units.GetInvokedUnits(unitData.SourceFileId))));

    /// <summary>
    /// An edit is complete: the program hears of the new code and of the unit's new pins.
    /// </summary>
    void IOutputAdapter.NotifyOnSourceCodeChanged(string sourceCode, string sourceFileId)
    {
        // Published before re-analysis, so the program hears of the new code even when the pin
        // notification below is skipped.
        _eventAggregator.Publish(new SourceCodeChangedEvent(Guid.Parse(sourceFileId), sourceCode));
        Changed();
        var unitData = _units.GetUnitData(sourceFileId);
        // A pin whose type translates to DataType.Invalid stops the pin notification, leaving only
        // the code event above.
        if (unitData?.Inputs.Concat(unitData.Outputs).Any(pin => Translator.To(pin.Type) == DataType.Invalid) == true)
            return;
        // A block is told apart by its template; a file that declares nothing has null unit data
        // and sends no pin change.
        if (_units.GetUnit(sourceFileId).FunctionBlockTemplate != null)
            ((IOutputAdapter)this).NotifyOnFunctionBlockChanged(unitData);
        else if (unitData != null)
            ((IOutputAdapter)this).NotifyOnFunctionChanged(unitData);
    }

    /// <summary>
    /// An editor opened during the simulation shows its simulated variables, and the program shows
    /// its tab in simulation mode.
    /// </summary>
    void ISwitchEditorToSimulationModeService.SwitchToSimulationMode(string sourceFileId)
    {
        ShowSimulatedVariables(sourceFileId);
        var id = Guid.Parse(sourceFileId);
        // Whether the unit has a block template decides which kind of tab the logic processor
        // switches.
        _logicCommandProcessor.Handle(_units.GetUnit(sourceFileId).FunctionBlockTemplate != null
            ? new ProgramRelayFbd.Messages.Commands.ST.SwitchFbToSimulationModeCommand(id)
            : new ProgramRelayFbd.Messages.Commands.ST.SwitchFunctionToSimulationModeCommand(id));
    }

    /// <summary>
    /// Copies the four selection coordinates unchanged into the message type.
    /// </summary>
    private static STContext.Messages.NavigationData ToMessage(ApplicationLayer.BoundaryObjects.NavigationData data) =>
        new(data.StartSelectionLineNumber, data.StartSelectionColumnNumber, data.EndSelectionLineNumber, data.EndSelectionColumnNumber);
}
