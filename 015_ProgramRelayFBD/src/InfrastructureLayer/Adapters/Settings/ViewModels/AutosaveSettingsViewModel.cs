/*
 * Backs the autosave settings page and keeps the numeric period and its editable text in step.
 * Valid text updates PeriodMinutes, and setting PeriodMinutes rewrites and revalidates the text.
 * Invalid text keeps the last valid number and shows a warning. The enabled flags and the
 * displayed directory are computed from the stored options, so each setter also raises notices for
 * the computed properties that read it. Empty directories fall back to the brand's autosave path.
 */
using System;
using MVP;
using ProgramRelayFBD.ApplicationLayer.Settings.Autosave;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Settings.Validation;
using Jalmenex.ExternalInterfaces;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Settings.ViewModels;

public sealed class AutosaveSettingsViewModel : BaseViewModelWithValidation
{
    private bool _isEnabled;
    private int _periodMinutes;
    private string _periodMinutesInput;
    private bool _saveToProjectDirectory;
    private string _backupDirectory;
    private bool _canSelectProjectDirectory;
    private string _projectDirectory;

    public AutosaveSettingsViewModel()
    {
        // Registered before the defaults below, because assigning PeriodMinutes already validates
        // its text.
        var validator = new AutosavePeriodInputValidator();
        AddValidator(
            nameof(PeriodMinutesInput),
            value => validator.Validate(value as string));

        IsEnabled = true;
        PeriodMinutes = 5;
        SaveToProjectDirectory = true;
        CanSelectProjectDirectory = true;
        BackupDirectory = Brand.Current.AutosavePath;
        ProjectDirectory = Brand.Current.AutosavePath;
    }

    public bool IsEnabled
    {
        get => _isEnabled;
        set
        {
            if (_isEnabled == value)
                return;

            _isEnabled = value;
            OnPropertyChanged(nameof(IsEnabled));
            OnPropertyChanged(nameof(IsSaveToProjectDirectorySelectionEnabled));
            OnPropertyChanged(nameof(IsBackupDirectorySelectionEnabled));
        }
    }

    public int PeriodMinutes
    {
        get => _periodMinutes;
        set
        {
            // The number is stored first, then its text form. If the text already matches, no
            // validation or text notice follows; for example, setting 7 while "7" is shown only
            // updates the number.
            SetPeriodMinutes(value);

            var periodMinutesText = value.ToString();
            if (_periodMinutesInput == periodMinutesText)
                return;

            _periodMinutesInput = periodMinutesText;
            ValidatePeriodMinutesInput(periodMinutesText);
            OnPropertyChanged(nameof(PeriodMinutesInput));
        }
    }

    public string PeriodMinutesInput
    {
        get => _periodMinutesInput;
        set => SetPeriodMinutesInput(value);
    }

    public bool SaveToProjectDirectory
    {
        get => _saveToProjectDirectory;
        set
        {
            if (_saveToProjectDirectory == value)
                return;

            _saveToProjectDirectory = value;
            OnPropertyChanged(nameof(SaveToProjectDirectory));
            OnPropertyChanged(nameof(IsBackupDirectorySelectionEnabled));
            OnPropertyChanged(nameof(DisplayedBackupDirectory));
        }
    }

    public string BackupDirectory
    {
        get => _backupDirectory;
        set
        {
            if (_backupDirectory == value)
                return;

            _backupDirectory = value;
            OnPropertyChanged(nameof(BackupDirectory));
            OnPropertyChanged(nameof(DisplayedBackupDirectory));
        }
    }

    public bool CanSelectProjectDirectory
    {
        get => _canSelectProjectDirectory;
        set
        {
            if (_canSelectProjectDirectory == value)
                return;

            _canSelectProjectDirectory = value;
            OnPropertyChanged(nameof(CanSelectProjectDirectory));
            OnPropertyChanged(nameof(IsSaveToProjectDirectorySelectionEnabled));
            OnPropertyChanged(nameof(DisplayedBackupDirectory));
        }
    }

    public string ProjectDirectory
    {
        get => _projectDirectory;
        set
        {
            // Null or blank input is replaced by the brand's autosave path before comparing.
            var actual = string.IsNullOrWhiteSpace(value)
                ? AutosaveDefaultDirectory
                : value;

            if (_projectDirectory == actual)
                return;

            _projectDirectory = actual;
            OnPropertyChanged(nameof(ProjectDirectory));
            OnPropertyChanged(nameof(DisplayedBackupDirectory));
        }
    }

    /// <summary>
    /// The backup folder is editable only when autosave is on and the project directory option is
    /// off.
    /// </summary>
    public bool IsBackupDirectorySelectionEnabled =>
        IsEnabled && !SaveToProjectDirectory;

    public bool IsSaveToProjectDirectorySelectionEnabled =>
        IsEnabled && CanSelectProjectDirectory;

    /// <summary>
    /// Example: with SaveToProjectDirectory true and CanSelectProjectDirectory false, the default
    /// path is shown even if ProjectDirectory holds a folder. With SaveToProjectDirectory false and
    /// BackupDirectory blank, the default path is shown too.
    /// </summary>
    public string DisplayedBackupDirectory =>
        SaveToProjectDirectory
            ? GetProjectDirectoryOrDefault()
            : GetBackupDirectoryOrDefault();

    public bool IsWarningVisible { get; private set; }

    public string WarningMessage { get; private set; } = string.Empty;

    public string AutosaveDefaultDirectory => Brand.Current.AutosavePath;

    private void SetPeriodMinutesInput(string value)
    {
        // Null is treated as empty text, which then fails validation.
        value ??= string.Empty;
        if (_periodMinutesInput == value)
            return;

        _periodMinutesInput = value;
        // Only text that passes validation reaches int.Parse, which trims like the validator: " 30
        // " sets 30 while the text keeps its spaces. Invalid text such as "abc" or "500" leaves
        // PeriodMinutes at its last valid value.
        if (ValidatePeriodMinutesInput(value))
            SetPeriodMinutes(int.Parse(value.Trim()));

        OnPropertyChanged(nameof(PeriodMinutesInput));
    }

    private void SetPeriodMinutes(int value)
    {
        if (_periodMinutes == value)
            return;

        _periodMinutes = value;
        OnPropertyChanged(nameof(PeriodMinutes));
    }

    /// <summary>
    /// Sets the warning from the validation result and always raises both warning notices; the
    /// message is the error read through the indexer for PeriodMinutesInput.
    /// </summary>
    private bool ValidatePeriodMinutesInput(string value)
    {
        var valid = Validate(value, nameof(PeriodMinutesInput));
        if (valid)
        {
            WarningMessage = string.Empty;
            IsWarningVisible = false;
        }
        else
        {
            WarningMessage = this[nameof(PeriodMinutesInput)];
            IsWarningVisible = true;
        }

        OnPropertyChanged(nameof(WarningMessage));
        OnPropertyChanged(nameof(IsWarningVisible));

        return valid;
    }

    private string GetProjectDirectoryOrDefault() =>
        CanSelectProjectDirectory
            ? ProjectDirectory
            : AutosaveDefaultDirectory;

    private string GetBackupDirectoryOrDefault() =>
        string.IsNullOrWhiteSpace(BackupDirectory)
            ? AutosaveDefaultDirectory
            : BackupDirectory;
}
