using Jalmenex.STEditor.Infrastructure.Adapters.Simulation.ViewModels;

namespace Jalmenex.STEditor.Editor;

/// <summary>
/// What the presenter asks of the editor's view.
/// </summary>
public interface IEditorView
{
    void SwitchToSimulationMode(IEnumerable<BaseVariableViewModel> variableViewModels);
    void SwitchToEditorMode();
}
