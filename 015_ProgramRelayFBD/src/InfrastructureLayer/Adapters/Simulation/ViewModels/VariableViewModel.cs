/*
 * Holds the watch-panel value of a scalar variable and tracks user changes against a confirmed
 * baseline. Program values and resets are formatted and become the baseline. User edits are
 * validated and held raw until ConfirmUserInput formats and compares them. A real change marks the
 * row modified, and for valid input it raises the base's user-change event. It also offers a
 * command that raises the selection event.
 */
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Simulation.ViewModels;

internal sealed class VariableViewModel : BaseVariableViewModel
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
    public bool HasError { get;set; }
    public string WarningMessage { get;set; }
    public System.Windows.Input.ICommand SelectVariableCommand { get; }
    public System.Windows.Input.ICommand ConfirmUserInputCommand { get; }

    public VariableViewModel(BaseVariableInfo variableInfo, bool isUsedInSimulation) : base(variableInfo, isUsedInSimulation)
    {
        VariableInfo = variableInfo;

        SelectVariableCommand = new RelayCommand(SelectVariable);
        ConfirmUserInputCommand = new RelayCommand(ConfirmUserInput);

        // Empty variables keep _value null, so calls that read _value.ToString() require a value
        // to be set first.
        if (variableInfo.IsEmpty)
        {
            return;
        }

        // Virtual variables start at the boxed integer 0 instead of the default.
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
        // Compares string forms before overwriting, so a program value that differs from the
        // displayed one marks the row modified; for example, "3" shown and 4 received gives
        // modified.
        IsModified = value.ToString() != _value.ToString();
        OnPropertyChanged(nameof(ValueForegroundColor));
        UpdateValue(value);
    }

    private void UpdateValue(object newValue)
    {
        // Formatter must already be assigned through ChangeFormatter.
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

        // The raw input is kept even when invalid so the typed text stays visible.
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
        // After a valid confirmation both sides are strings produced by Formatter, so " 7"
        // confirmed over "7" is no change and raises nothing.
        if (_value.Equals(_lastConfirmedValue))
        {
            return;
        }

        IsModified = true;
        OnPropertyChanged(nameof(ValueForegroundColor));
        // The new value becomes the baseline even when it is invalid, so confirming it again
        // raises nothing further.
        _lastConfirmedValue = _value;

        if (!HasError)
        {
            // Listeners hear only about valid values.
            NotifyOnValueChangedByUser();
        }
    }
}
