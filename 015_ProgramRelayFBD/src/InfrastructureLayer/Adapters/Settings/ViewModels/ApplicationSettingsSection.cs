/*
 * Adapts one settings page to IApplicationSettingsSection by holding a title, the page's view
 * model and three delegates. LoadFrom and ApplyTo forward non-null settings to the load and apply
 * delegates. HasErrors calls the error delegate on each read, so it always reflects the page's
 * current state. Any property change on the validation source is re-raised as a HasErrors change,
 * which the settings presenter uses to refresh whether Apply can run.
 */
using System;
using System.ComponentModel;
using ProgramRelayFBD.ApplicationLayer.Settings;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Settings.ViewModels;

public sealed class ApplicationSettingsSection : 
    IApplicationSettingsSection,
    INotifyPropertyChanged
{
    private readonly Action<ApplicationSettings> _loadSettings;
    private readonly Func<ApplicationSettings, ApplicationSettings> _applySettings;
    private readonly Func<bool> _hasErrors;

    public ApplicationSettingsSection(
        string title,
        object pageViewModel,
        Action<ApplicationSettings> loadSettings,
        Func<ApplicationSettings, ApplicationSettings> applySettings,
        Func<bool> hasErrors,
        INotifyPropertyChanged validationStateChangeSource)
    {
        Title = title ?? throw new ArgumentNullException(nameof(title));
        PageViewModel = pageViewModel
            ?? throw new ArgumentNullException(nameof(pageViewModel));
        _loadSettings = loadSettings ?? throw new ArgumentNullException(nameof(loadSettings));
        _applySettings = applySettings ?? throw new ArgumentNullException(nameof(applySettings));
        _hasErrors = hasErrors ?? throw new ArgumentNullException(nameof(hasErrors));

        // Reassigned to itself only so the null check runs before the handler is attached.
        validationStateChangeSource = validationStateChangeSource
            ?? throw new ArgumentNullException(nameof(validationStateChangeSource));

        validationStateChangeSource.PropertyChanged += OnValidationStateChangeSourcePropertyChanged;
    }

    public string Title { get; }

    public object PageViewModel { get; }

    public event  PropertyChangedEventHandler PropertyChanged;

    public bool HasErrors => _hasErrors();

    public void LoadFrom(ApplicationSettings settings)
    {
        if (settings == null) throw new ArgumentNullException(nameof(settings));
        _loadSettings(settings);
    }

    public ApplicationSettings ApplyTo(ApplicationSettings settings)
    {
        if (settings == null) throw new ArgumentNullException(nameof(settings));
        return _applySettings(settings);
    }

    /// <summary>
    /// Reacts to every property name, not only error-related ones, so listeners re-read HasErrors
    /// after any change on the source.
    /// </summary>
    private void OnValidationStateChangeSourcePropertyChanged(
        object sender,
        PropertyChangedEventArgs e)
        => PropertyChanged?.Invoke(this, 
            new PropertyChangedEventArgs(nameof(HasErrors)));
}
