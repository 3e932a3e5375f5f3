/*
 * Holds one row of a numeric array editor: its element index, display name and value editor, plus
 * flags for input, fixation, editing and external updates. Each flag setter raises a notification
 * only when the value actually changes. IsFixed and IsUpdatedByInput also notify the derived
 * IsEditedOrFixed. UpdateValueFromExternal decides whether a value from the device may overwrite
 * the row.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.OnlineDebugging.ViewModels;

internal sealed class NumericArrayRowViewModel : ObservableRecipient
{
    /// <summary>
    /// Input and fixation start enabled until a presenter limits them.
    /// </summary>
    private bool _isInputEnabled = true;

    private bool _isFixed;

    private bool _isFixationEnabled = true;

    private bool _isEditing;

    private bool _isUpdatedByInput;

    private bool _isUpdatedFromExternal;

    public NumericArrayRowViewModel(
        int startIndex,
        int rowIndex,
        string variableName,
        string variableType,
        NumericFbValueViewModel valueEditorViewModel)
    {
        RowIndex = rowIndex;
        // The row index is offset by the array start. With start 5 and row 2, ElementIndex is 7
        // and the name is "x[7]" for variable x.
        ElementIndex = RowIndex + startIndex;
        ElementName = $"{variableName}[{ElementIndex}]";
        VariableType = variableType;
        ValueEditorViewModel = valueEditorViewModel;
    }

    public int RowIndex { get; }

    public int ElementIndex { get; }

    public string ElementName { get; }

    public string VariableType { get; }

    /// <summary>
    /// Device updates write into this editor, and user input edits it.
    /// </summary>
    public NumericFbValueViewModel ValueEditorViewModel { get; }

    /// <summary>
    /// When <c>IsFixed</c> is true, external updates are not applied.
    /// </summary>
    public bool IsFixed
    {
        get => _isFixed;
        set
        {
            if (_isFixed == value)
            {
                return;
            }

            _isFixed = value;
            // IsEditedOrFixed is also notified here because it depends on this flag.
            OnPropertyChanged(nameof(IsFixed));
            OnPropertyChanged(nameof(IsEditedOrFixed));
        }
    }

    public bool IsInputEnabled
    {
        get => _isInputEnabled;
        set
        {
            if (_isInputEnabled == value)
            {
                return;
            }

            _isInputEnabled = value;
            OnPropertyChanged(nameof(IsInputEnabled));
        }
    }

    public bool IsEditing
    {
        get => _isEditing;
        set
        {
            if (_isEditing == value)
            {
                return;
            }

            _isEditing = value;
            OnPropertyChanged(nameof(IsEditing));
        }
    }

    public bool IsFixationEnabled
    {
        get => _isFixationEnabled;
        set
        {
            if (_isFixationEnabled == value)
            {
                return;
            }

            _isFixationEnabled = value;
            OnPropertyChanged(nameof(IsFixationEnabled));
        }
    }

    public bool IsUpdatedByInput
    {
        get => _isUpdatedByInput;
        set
        {
            if (_isUpdatedByInput == value)
            {
                return;
            }

            _isUpdatedByInput = value;
            OnPropertyChanged(nameof(IsUpdatedByInput));
            // IsEditedOrFixed depends on this flag, so it is notified as well.
            OnPropertyChanged(nameof(IsEditedOrFixed));
        }
    }

    /// <summary>
    /// Is true only while the updateValue callback runs, so handlers raised synchronously inside
    /// that call see true.
    /// </summary>
    public bool IsUpdatedFromExternal => _isUpdatedFromExternal;

    /// <summary>
    /// Derived value, with no setter. It is notified from the IsFixed and IsUpdatedByInput setters.
    /// </summary>
    public bool IsEditedOrFixed => IsUpdatedByInput || IsFixed;

    /// <summary>
    /// Applies a value received from the device only when the cell is neither fixed, edited by input nor being edited.
    /// </summary>
    public void UpdateValueFromExternal(Action updateValue)
    {
        // IsEditing also blocks the update, so text that is being typed is not replaced.
        if (IsUpdatedByInput || IsFixed || IsEditing)
        {
            return;
        }

        _isUpdatedFromExternal = true;
        updateValue();
        _isUpdatedFromExternal = false;
    }
}
