using ICSharpCode.AvalonEdit.Document;
using Jalmenex.STEditor.Editor;
using Jalmenex.STEditor.Editor.Behaviors;
using Jalmenex.STEditor.Infrastructure.Adapters.Simulation.ViewModels;
using Jalmenex.STLanguage.Application.BoundaryObjects;
using StParser;

namespace Jalmenex.STEditor.Infrastructure.Adapters;

/// <summary>
/// One source file's editor: its text with the undo history, its view model and, during a
/// simulation, the view models of the simulated variables.
/// </summary>
internal sealed class EditorPresenter
{
    public EditorPresenter(EditorViewModel editorViewModel, TextDocument editorText)
    {
        EditorViewModel = editorViewModel;
        EditorText = editorText;
    }

    public EditorViewModel EditorViewModel { get; }
    public TextDocument EditorText { get; }

    /// <summary>
    /// The view showing the editor; null until the window that shows it attaches one.
    /// </summary>
    public IEditorView EditorView { get; set; }

    public List<BaseVariableViewModel> SimulationVariablesViewModels { get; } = new();

    public void AddSimulationVariableViewModels(IEnumerable<BaseVariableViewModel> variableViewModels) =>
        SimulationVariablesViewModels.AddRange(variableViewModels);

    /// <summary>
    /// Replaces the whole text as one step that can be undone.
    /// </summary>
    public void SetTextToEditor(string text) => EditorText.Text = text;

    /// <summary>
    /// Replaces each segment's text with the value. The segments belong to the document, so each
    /// replacement moves the ones after it.
    /// </summary>
    public void UpdateSourceCode(TextSegmentCollection<TextSegment> segments, string value)
    {
        foreach (var segment in segments.ToArray())
        {
            EditorText.Replace(segment.StartOffset, segment.Length, value);
        }
    }

    /// <summary>
    /// The line's text without its line break; lines are numbered from 1.
    /// </summary>
    public string GetTextByLineNumber(int lineNumber)
    {
        var line = EditorText.GetLineByNumber(lineNumber);
        return EditorText.GetText(line.Offset, line.Length);
    }

    public void UpdateErrors(IEnumerable<ProgramError> errors) => EditorViewModel.Errors = errors.ToList();

    /// <summary>
    /// Selects the range and moves the caret to its start.
    /// </summary>
    public void NavigateTo(NavigationData navigationData)
    {
        var start = new TextLocation(navigationData.StartSelectionLineNumber, navigationData.StartSelectionColumnNumber);
        var end = new TextLocation(navigationData.EndSelectionLineNumber, navigationData.EndSelectionColumnNumber);
        EditorViewModel.TextSelection = new SelectionPosition(start, end);
        EditorViewModel.NavigateToLocation = start;
    }
}
