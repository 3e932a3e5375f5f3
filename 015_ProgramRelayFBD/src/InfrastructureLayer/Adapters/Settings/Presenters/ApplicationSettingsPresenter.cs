/*
 * Drives the settings dialog. LoadSettings reads the stored settings once and hands them to every
 * section. HandleApply reloads them, passes them through each section's ApplyTo in turn and saves
 * the result. CloseRequest tells the view to close: true after a save, false on cancel. Sections
 * that raise PropertyChanged are watched, so ApplyCommand re-queries CanApply whenever one reports
 * a HasErrors change.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using CommunityToolkit.Mvvm.Input;
using MVP;
using ProgramRelayFBD.ApplicationLayer.Settings;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Settings.ViewModels;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Settings.Presenters;

public sealed class ApplicationSettingsPresenter : BaseViewModel
{
    private readonly IApplicationSettingsSection[] _sections;
    private readonly IApplicationSettingsService _settingsService;
    private bool? _closeRequest;

    public ApplicationSettingsPresenter(
        ApplicationSettingsViewModel viewModel,
        IEnumerable<IApplicationSettingsSection> sections,
        IApplicationSettingsService settingsService)
    {
        ViewModel = viewModel ?? throw new ArgumentNullException(nameof(viewModel));
        if (sections == null) throw new ArgumentNullException(nameof(sections));

        // Copied once into an array so that loading, applying and CanApply all walk the same
        // sections in the same order.
        _sections = sections.ToArray();
        _settingsService = settingsService ?? throw new ArgumentNullException(nameof(settingsService));

        LoadSettingsCommand = new RelayCommand(LoadSettings);
        ApplyCommand = new RelayCommand(HandleApply, CanApply);
        CloseCommand = new RelayCommand(HandleClose);

        foreach (var section in _sections.OfType<INotifyPropertyChanged>())
            section.PropertyChanged += OnSectionPropertyChanged;
    }

    public ApplicationSettingsViewModel ViewModel { get; }

    public System.Windows.Input.ICommand LoadSettingsCommand { get; }

    public RelayCommand ApplyCommand { get; }

    public System.Windows.Input.ICommand CloseCommand { get; }

    public bool? CloseRequest
    {
        get => _closeRequest;
        private set
        {
            if (_closeRequest == value)
                return;

            _closeRequest = value;
            OnPropertyChanged(nameof(CloseRequest));
        }
    }

    public void LoadSettings()
    {
        var settings = _settingsService.Load();
        foreach (var section in _sections)
            section.LoadFrom(settings);

        // The selection comes from the view model's own Sections collection, not from _sections;
        // an empty collection clears the shown page.
        ViewModel.SelectedSection = ViewModel.Sections.Count > 0
            ? ViewModel.Sections[0]
            : null;

        ApplyCommand.NotifyCanExecuteChanged();
    }

    public void HandleApply()
    {
        if (!CanApply())
            return;

        // Settings are read fresh from the service, so the first ApplyTo starts from the stored
        // values and each later one receives the previous section's output.
        var settings = _settingsService.Load();
        foreach (var section in _sections)
            settings = section.ApplyTo(settings);

        _settingsService.Save(settings);
        CloseRequest = true;
    }

    public void HandleClose() => CloseRequest = false;

    /// <summary>
    /// With no sections, All returns true, so Apply is allowed.
    /// </summary>
    private bool CanApply() => _sections.All(section => !section.HasErrors);

    private void OnSectionPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(IApplicationSettingsSection.HasErrors))
            ApplyCommand.NotifyCanExecuteChanged();
    }
}
