using System.Windows;
using System.Windows.Controls;
using Jalmenex.STEditor.Infrastructure.Adapters.Simulation.ViewModels;

namespace Jalmenex.STEditor.Editor;

/// <summary>
/// The editor's view. In simulation mode it lists the simulated variables with their values.
/// </summary>
public sealed class EditorView : UserControl, IEditorView
{
    private readonly ItemsControl _simulationVariables = new()
    {
        DisplayMemberPath = nameof(BaseVariableViewModel.DisplayedValue),
        Visibility = Visibility.Collapsed
    };

    public EditorView()
    {
        Content = _simulationVariables;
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
}
