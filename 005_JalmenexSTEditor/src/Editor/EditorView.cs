using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using ICSharpCode.AvalonEdit.Document;
using Jalmenex.STEditor.Infrastructure.Adapters;
using Jalmenex.STEditor.Infrastructure.Adapters.Simulation.ViewModels;

namespace Jalmenex.STEditor.Editor;

/// <summary>
/// The editor's view: the source in a text box that edits the view model's document, and in
/// simulation mode the simulated variables with their values beside it. The edit is complete when
/// the text box loses the keyboard focus.
/// </summary>
public sealed class EditorView : UserControl, IEditorView
{
    private readonly ItemsControl _simulationVariables = new()
    {
        DisplayMemberPath = nameof(BaseVariableViewModel.DisplayedValue),
        Visibility = Visibility.Collapsed
    };

    private readonly TextBox _source = new() { AcceptsReturn = true };
    private readonly EditorViewModel _viewModel;

    public EditorView(EditorViewModel viewModel)
    {
        _viewModel = viewModel;
        DataContext = viewModel;
        _source.Text = viewModel.Document.Text;
        _source.IsReadOnly = viewModel.IsReadOnly;
        // The document takes what is typed; undo, redo and the program's edits of the document come
        // back to the text box.
        _source.TextChanged += (_, _) =>
        {
            if (viewModel.Document.Text != _source.Text)
                viewModel.Document.Text = _source.Text;
        };
        viewModel.Document.TextChanged += (_, _) => _source.Text = viewModel.Document.Text;
        _source.LostKeyboardFocus += (_, _) => viewModel.EditionCompletedCommand.Execute(null);
        viewModel.PropertyChanged += OnViewModelPropertyChanged;
        Content = new DockPanel { Children = { _simulationVariables, _source } };
    }

    public void SwitchToSimulationMode(IEnumerable<BaseVariableViewModel> variableViewModels)
    {
        _simulationVariables.ItemsSource = variableViewModels.ToList();
        _simulationVariables.Visibility = Visibility.Visible;
    }

    public void SwitchToEditorMode()
    {
        _simulationVariables.ItemsSource = null;
        _simulationVariables.Visibility = Visibility.Collapsed;
    }

    private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        switch (e.PropertyName)
        {
            case nameof(EditorViewModel.IsReadOnly):
                _source.IsReadOnly = _viewModel.IsReadOnly;
                break;
            // A selection at line 0 selects nothing.
            case nameof(EditorViewModel.TextSelection) when _viewModel.TextSelection.Start.Line > 0:
                var start = Offset(_viewModel.TextSelection.Start);
                _source.SelectionStart = start;
                _source.SelectionLength = Math.Max(0, Offset(_viewModel.TextSelection.End) - start);
                break;
        }
    }

    /// <summary>
    /// Lines and columns are numbered from 1.
    /// </summary>
    private int Offset(TextLocation location) =>
        _viewModel.Document.GetLineByNumber(location.Line).Offset + location.Column - 1;
}
