/*
 * Wraps the row collection of a boolean array editor; unlike the general array editor it has no
 * validation or apply-enabled logic.
 */
using System.Collections.ObjectModel;
using MVP;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Simulation.ViewModels;

internal class BooleanArrayVariableEditorViewModel : BaseViewModel
{
    public ObservableCollection<BooleanArrayVariableEditorRowViewModel> Rows { get; }

    public BooleanArrayVariableEditorViewModel(ObservableCollection<BooleanArrayVariableEditorRowViewModel> rows)
    {
        Rows = rows;
    }
}
