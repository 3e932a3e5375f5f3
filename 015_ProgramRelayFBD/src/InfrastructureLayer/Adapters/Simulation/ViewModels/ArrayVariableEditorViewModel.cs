/*
 * Groups the array editor rows and allows Apply only when every row's value editor allows it. It
 * listens to each row editor's PropertyChanged and re-raises IsApplyEnabled so the combined flag
 * is re-read.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using MVP;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Simulation.ViewModels;

internal class ArrayVariableEditorViewModel : BaseViewModel
{
    public ObservableCollection<ArrayVariableEditorRowViewModel> Rows { get; }
    /// <summary>
    /// With no rows, All returns true, so an empty editor can be applied.
    /// </summary>
    public bool IsApplyEnabled => Rows.All(row => row.ValueEditorViewModel.IsApplyEnabled);

    public ArrayVariableEditorViewModel(ObservableCollection<ArrayVariableEditorRowViewModel> rows)
    {
        Rows = rows;

        // Only rows present at construction are subscribed; rows added to the collection later are
        // not watched.
        foreach (var row in rows)
        {
            row.ValueEditorViewModel.PropertyChanged += OnValueEditorViewModelPropertyChanged;
        }
    }

    private void OnValueEditorViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(IsApplyEnabled))
        {
            OnPropertyChanged(nameof(IsApplyEnabled));
        }
    }
}
