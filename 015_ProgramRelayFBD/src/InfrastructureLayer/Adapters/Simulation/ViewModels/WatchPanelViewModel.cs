/*
 * Backs the watch panel. Column headers and command captions come from resources, and Variables
 * holds the rows. SelectedVariable keeps the IsSelected flag in step with the current selection
 * and refreshes whether the delete and show-references commands can run.
 */
using System.Collections.ObjectModel;
using MVP;
using ProgramRelayFBD.Properties;
using Nevron.Diagram.WinForm;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Simulation.ViewModels;

internal sealed class WatchPanelViewModel : BaseViewModel
{
    public string NameColumnText => Resources.String170;
    public string ValueColumnText => Resources.ValueString;
    public string TypeColumnText => Resources.VariableType;
    public string FontFamily => ElementBlock.FontName;
    public double FontSize => 12;
    public string DeleteCommandText => Resources.String637;
    public string ShowReferencesCommandText => Resources.ShowReferences;
    public ObservableCollection<BaseVariableViewModel> Variables { get; set; }
    /// <summary>
    /// Nested array elements and empty variables cannot be deleted; the pattern also gives false
    /// when nothing is selected.
    /// </summary>
    public bool CanExecuteDeleteCommand => SelectedVariable is { IsNested: false, VariableInfo.IsEmpty: false };
    public bool CanExecuteShowReferencesCommand => SelectedVariable is { VariableInfo.IsEmpty: false };

    public BaseVariableViewModel SelectedVariable
    {
        get
        {
            return _selectedVariable;
        }
        set
        {
            // Reselecting the same row raises no notifications.
            if (_selectedVariable == value)
            {
                return;
            }

            // The old row's flag is cleared first so it returns to its unselected colour.
            if (_selectedVariable != null)
            {
                _selectedVariable.IsSelected = false;
            }

            _selectedVariable = value;

            if (_selectedVariable != null)
            {
                _selectedVariable.IsSelected = true;
            }

            OnPropertyChanged(nameof(SelectedVariable));
            OnPropertyChanged(nameof(CanExecuteDeleteCommand));
            OnPropertyChanged(nameof(CanExecuteShowReferencesCommand));
        }
    }

    private BaseVariableViewModel _selectedVariable;

    public WatchPanelViewModel()
    {
        Variables = new ObservableCollection<BaseVariableViewModel>();
    }
}
