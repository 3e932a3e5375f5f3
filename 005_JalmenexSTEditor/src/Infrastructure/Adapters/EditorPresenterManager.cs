/*
 * Keeps one editor presenter per open source file and routes editing, navigation, error display
 * and simulation display calls to the right one. Presenters live in the shared
 * EditorPresenterCollection, keyed by source file id. Methods that may open a file use
 * GetEditorPresenter, which creates a presenter on demand. The simulation methods require the file
 * to be open already. Mode switches replace the current navigator and reset the open views, so
 * TryNavigateTo's behaviour depends on which switch ran last. Source edits are applied to the
 * presenter's document first and then written back to the source document repository.
 */
using Jalmenex.STEditor.ApplicationLayer;
using Jalmenex.STEditor.ApplicationLayer.BoundaryObjects;
using Jalmenex.STEditor.ApplicationLayer.Simulation;
using Jalmenex.STEditor.Editor;
using Jalmenex.STEditor.Editor.Text;
using Jalmenex.STEditor.Infrastructure.Adapters.Simulation;
using Jalmenex.STEditor.Infrastructure.Adapters.Simulation.ViewModels;
using Jalmenex.STLanguage;
using Jalmenex.STLanguage.Domain;
using Jalmenex.STLanguage.Infrastructure.Adapters.Compilation;
using ICSharpCode.AvalonEdit.Document;
using CommunityToolkit.Mvvm.Messaging;

namespace Jalmenex.STEditor.Infrastructure.Adapters;

internal class EditorPresenterManager : IEditorPresenterManager, IGetSourceCodeFromEditor, IUpdateEditor, ISourceCodeNavigation, IEditSourceCode, ISimulationEditor
{
    /// <summary>
    /// Cache of presenters by source file id, shared with every navigator built in the mode-switch
    /// methods so all of them see the same open editors.
    /// </summary>
    private readonly EditorPresenterCollection _presentersCollection;
    private readonly IUnitCollection _unitCollection;
    private readonly EditorPresenterFactory _editorPresenterFactory;
    private readonly ISourceDocumentRepository _sourceDocumentRepo;
    private readonly SimulationVariableViewModelFactory _simulationVariableViewModelFactory;
    private readonly CommandProcessor.ICommandProcessor _commandProcessor;
    /// <summary>
    /// Not readonly: the mode-switch methods replace it, and until one of them runs it is the
    /// injected navigator.
    /// </summary>
    private ISourceCodeNavigator _sourceCodeNavigator;
    private readonly IMessenger _messenger;

    public EditorPresenterManager(IUnitCollection unitCollection, EditorPresenterFactory editorPresenterFactory, ISourceDocumentRepository sourceDocumentRepo, SimulationVariableViewModelFactory simulationVariableViewModelFactory, EditorPresenterCollection presentersCollection, ISourceCodeNavigator sourceCodeNavigator, CommandProcessor.ICommandProcessor commandProcessor, IMessenger messenger)
    {
        _unitCollection = unitCollection;
        _editorPresenterFactory = editorPresenterFactory;
        _sourceDocumentRepo = sourceDocumentRepo;
        _simulationVariableViewModelFactory = simulationVariableViewModelFactory;
        _presentersCollection = presentersCollection;
        _sourceCodeNavigator = sourceCodeNavigator;
        _commandProcessor = commandProcessor;
        _messenger = messenger;
    }

    /// <summary>
    /// Returns the cached presenter, or builds one from the compilation unit and caches it. Passing
    /// this lets the new presenter call back into the manager. Throws if the unit collection has no
    /// unit for the id.
    /// </summary>
    public EditorPresenter GetEditorPresenter(string sourceFileId)
    {
        if (_presentersCollection.ContainsBySourceFileId(sourceFileId))
        {
            return _presentersCollection.GetBySourceFileId(sourceFileId);
        }
        var compilationUnit = _unitCollection.GetCompilationUnit(sourceFileId)
            ?? throw new InvalidOperationException();
        var result = _editorPresenterFactory.Create(compilationUnit, this);
        _presentersCollection.Add(sourceFileId, result);
        return result;
    }

    /// <summary>
    /// Never creates a presenter, unlike GetEditorPresenter. Callers using it act only on files
    /// that are already open and throw otherwise.
    /// </summary>
    private EditorPresenter GetOpenEditorPresenter(string sourceFileId)
    {
        if (!_presentersCollection.ContainsBySourceFileId(sourceFileId))
        {
            throw new InvalidOperationException();
        }
        return _presentersCollection.GetBySourceFileId(sourceFileId);
    }

    /// <summary>
    /// Only presenters open now are locked. One created later starts with the view model's default
    /// IsReadOnly, which is false.
    /// </summary>
    public void LockEditors()
    {
        _presentersCollection.GetAllPresenters().ForEach(item => item.EditorViewModel.IsReadOnly = true);
    }

    public void UnlockEditors()
    {
        _presentersCollection.GetAllPresenters().ForEach(item => item.EditorViewModel.IsReadOnly = false);
    }

    public void Remove(string sourceFileId)
    {
        _presentersCollection.Remove(sourceFileId);
    }

    public IEnumerable<string> GetOpenEditorCompilationUnitIds()
    {
        return from item in _presentersCollection.GetAllPresenters() select item.EditorViewModel.CompilationUnitId;
    }

    public void SetTextToEditor(string text, string sourceFileId)
    {
        var presenter = GetOpenEditorPresenter(sourceFileId);
        presenter.SetTextToEditor(text);
    }

    public void ShowSimulationFunctionVariableElements(IEnumerable<SimulatedFunctionVariableData> functionVariables, IEnumerable<ArrayElementTagData> arrayElementInvocations, string sourceFileId)
    {
        // ToList builds the view models once, so the presenter and the view hold the same
        // instances rather than each enumerating the factory result separately.
        var variableViewModels = _simulationVariableViewModelFactory.CreateFunctionVariablesViewModels(functionVariables, arrayElementInvocations, sourceFileId).ToList();
        var presenter = GetOpenEditorPresenter(sourceFileId);
        presenter.AddSimulationVariableViewModels(variableViewModels);
        // EditorView can be null when no view is attached. The presenter still keeps the view
        // models, so later value updates reach them.
        presenter.EditorView?.SwitchToSimulationMode(variableViewModels);
    }

    public void ShowSimulationFbVariableElements(IEnumerable<SimulatedFbVariableData> functionBlockVariables, IEnumerable<ArrayElementTagData> arrayElementInvocations, string sourceFileId)
    {
        var variableViewModels = _simulationVariableViewModelFactory.CreateFbVariablesViewModels(functionBlockVariables, arrayElementInvocations, sourceFileId).ToList();
        var presenter = GetOpenEditorPresenter(sourceFileId);
        presenter.AddSimulationVariableViewModels(variableViewModels);
        presenter.EditorView?.SwitchToSimulationMode(variableViewModels);
    }

    public void UpdateDisplayedVariableValues(SimulationVariablesValueData variablesData)
    {
        var presenter = GetOpenEditorPresenter(variablesData.SourceFileId);
        // VariableValues and VariableUniqueAttributes are parallel: entry i of one belongs to
        // entry i of the other, so the attribute list must be at least as long. Every view model
        // whose attribute equals that entry gets the value, and an entry with no match is skipped.
        for (var i = 0; i < variablesData.VariableValues.Count; i++)
        {
            var index = i;
            presenter.SimulationVariablesViewModels
                .Where(item => item.VariableUniqueAttribute.Equals(variablesData.VariableUniqueAttributes[index]))
                .ForEach(item => item.UpdateDisplayedValue(variablesData.VariableValues[index]));
        }
    }

    public void ResetDisplayedVariableValues(string sourceFileId)
    {
        GetOpenEditorPresenter(sourceFileId).SimulationVariablesViewModels.ForEach(item => item.ResetToDefault());
    }

    public void SwitchToSimulationMode(ISwitchEditorToSimulationModeService switchEditorToSimulationModeService)
    {
        _sourceCodeNavigator = new SimulationModeSourceCodeNavigator(_presentersCollection, switchEditorToSimulationModeService, _unitCollection, _editorPresenterFactory, _commandProcessor, _messenger);
    }

    public void SwitchToEditorMode()
    {
        _sourceCodeNavigator = new EditorModeSourceCodeNavigator(_presentersCollection, _unitCollection, _editorPresenterFactory);
        // Besides swapping the navigator, every open view leaves simulation mode and its
        // simulation view models are cleared. UpdateDisplayedVariableValues then finds no targets
        // until a ShowSimulation method runs again.
        foreach (var presenter in _presentersCollection.GetAllPresenters())
        {
            presenter.EditorView?.SwitchToEditorMode();
            presenter.SimulationVariablesViewModels.Clear();
        }
    }

    // IEditSourceCode implementation

    public void EditSourceCode(IEnumerable<TextSelectionsInFile> selections, string value)
    {
        foreach (var selection in selections)
        {
            // GetEditorPresenter is used here, so a file that is not yet open gets a presenter
            // created for it.
            var presenter = GetEditorPresenter(selection.SourceFile);
            // A TextSegmentCollection built on a TextDocument keeps its segments' offsets in step
            // with changes to that document, so replacing one selection does not leave the others
            // pointing at shifted text.
            var segments = new TextSegmentCollection<TextSegment>(presenter.EditorText);
            foreach (var segment in selection.Selections.ToArray())
            {
                segments.Add(segment);
            }
            presenter.UpdateSourceCode(segments, value);
            // Once the editor text has changed, the full text is stored back into the repository.
            // A missing source document throws only after the editor has already been changed.
            var sourceFile = _sourceDocumentRepo.LoadByFileId(selection.SourceFile)
                ?? throw new InvalidOperationException();
            _sourceDocumentRepo.Store(sourceFile.SetNewCode(presenter.EditorText.Text));
        }
    }

    // IGetSourceCodeFromEditor implementation

    public string GetTextByLineNumber(int lineNumber, string sourceFileId) =>
        GetEditorPresenter(sourceFileId).GetTextByLineNumber(lineNumber);

    /// <summary>
    /// Delegates to whichever navigator the last mode switch installed, passing this so it can
    /// reach the editor operations.
    /// </summary>
    public bool TryNavigateTo(Jalmenex.STLanguage.Application.BoundaryObjects.NavigationData navigationData, string sourceFileId) =>
        _sourceCodeNavigator.TryNavigateTo(navigationData, sourceFileId, this);

    public void UpdateErrors(IEnumerable<StParser.ProgramError> errors, string sourceFileId)
    {
        var presenter = GetEditorPresenter(sourceFileId);
        presenter.UpdateErrors(errors);
    }
}
