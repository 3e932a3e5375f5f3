/*
 * Holds the watch-panel value of one array element and tracks whether the user changed it. Program
 * values and resets go through UpdateValue, which formats them and records them as the last
 * confirmed value. User edits through the Value setter are only validated and stored raw.
 * ConfirmUserInput later formats the edit and compares it with the last confirmed value; if they
 * differ it marks the element modified, and for valid input it raises the base's user-change
 * event. Virtual elements ignore initialization, resets and confirmation.
 */
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Simulation.ViewModels;

internal sealed class ArrayElementViewModel : BaseVariableViewModel
{
    private object _value;
    /// <summary>
    /// Baseline for detecting user changes; null until UpdateValue or a confirmation sets it.
    /// </summary>
    private object _lastConfirmedValue;

    public override string Name => VariableInfo.NameVariable;

    public override object Value
    {
        get
        {
            return _value;
        }
        set
        {
            UpdateValueFromUser(value);
        }
    }

    public override string TypeDescription => GetTypeDescription(VariableInfo.TypeVariable);
    public override bool IsNested => true;
    public bool HasError { get; set; }
    public string WarningMessage { get; set; }
    public System.Windows.Input.ICommand ConfirmUserInputCommand { get; }

    public ArrayElementViewModel(BaseVariableInfo variableInfo, bool isUsedInSimulation) : base(variableInfo, isUsedInSimulation)
    {
        VariableInfo = variableInfo;

        ConfirmUserInputCommand = new RelayCommand(ConfirmUserInput);

        // Virtual elements start at the boxed integer 0 instead of the variable's default.
        _value = IsVirtual ? 0 : variableInfo.DefaultValue.Value;
    }

    public override void InitializeValue(object value)
    {
        if (IsVirtual)
        {
            return;
        }

        UpdateValue(value);
    }

    public override void ResetModifiedValue(object value)
    {
        if (IsVirtual)
        {
            return;
        }

        UpdateValue(value);
        IsModified = false;
        OnPropertyChanged(nameof(ValueForegroundColor));
    }

    public override void ResetToDefault()
    {
        if (IsVirtual)
        {
            return;
        }

        UpdateValue(VariableInfo.DefaultValue.Value);
        IsModified = false;
        OnPropertyChanged(nameof(ValueForegroundColor));
    }

    public override void UpdateValueFromProgram(object value)
    {
        // Compares string forms before overwriting _value, so a program value that differs from
        // what is shown, including an unconfirmed user edit, marks the element modified; for
        // example, 5 shown and 7 received gives modified.
        IsModified = value.ToString() != _value.ToString();
        OnPropertyChanged(nameof(ValueForegroundColor));
        UpdateValue(value);
    }

    private void UpdateValue(object newValue)
    {
        // Relies on Formatter, so ChangeFormatter must have been called before any value update.
        _value = Formatter.FormatValue(newValue.ToString());
        _lastConfirmedValue = _value;

        OnPropertyChanged(nameof(Value));

        if (!HasError)
        {
            return;
        }

        HasError = false;

        OnPropertyChanged(nameof(HasError));
    }

    private void UpdateValueFromUser(object newValue)
    {
        ValidationResult validationResult = Validator.Validate(newValue.ToString());

        if (validationResult.IsSuccessful)
        {
            HasError = false;
        }
        else
        {
            HasError = true;
            WarningMessage = validationResult.Message;
            OnPropertyChanged(nameof(WarningMessage));
        }

        // Invalid input is still kept so the user sees what was typed; it is formatted only on
        // confirmation.
        _value = newValue;

        OnPropertyChanged(nameof(HasError));
        OnPropertyChanged(nameof(Value));
    }

    private void ConfirmUserInput()
    {
        if (IsReadonly || IsVirtual)
        {
            return;
        }

        if (!HasError)
        {
            _value = Formatter.FormatValue(_value.ToString());
            OnPropertyChanged(nameof(Value));
        }

        // Until a value is confirmed or comes from the program, the default counts as confirmed.
        _lastConfirmedValue ??= Formatter.FormatValue(VariableInfo.DefaultValue.Value.ToString());
        // After a valid confirmation both sides are strings produced by Formatter, so typing "1 0"
        // over a confirmed "10" counts as no change.
        if (_value.Equals(_lastConfirmedValue))
        {
            return;
        }

        IsModified = true;
        _lastConfirmedValue = _value;
        OnPropertyChanged(nameof(ValueForegroundColor));

        // Invalid input still becomes the new baseline and is marked modified, but listeners are
        // notified only for valid values.
        if (!HasError)
        {
            NotifyOnValueChangedByUser();
        }
    }
}
