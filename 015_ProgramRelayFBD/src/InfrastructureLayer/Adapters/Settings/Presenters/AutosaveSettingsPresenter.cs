/*
 * Moves autosave options between an AutosaveSettings value and its view model. LoadFrom first
 * works out which project directory to offer, then copies the four stored options in. Apply builds
 * a new AutosaveSettings from the view model's current values. The backup directory command opens
 * a folder dialog starting at the current backup directory. If the project has a file path but its
 * folder is missing or unavailable, the brand's autosave path is shown and the project-directory
 * choice is disabled. An unsaved project keeps that choice enabled with the same default path.
 */
using System;
using System.IO;
using CommunityToolkit.Mvvm.Input;
using ProgramRelayFBD.ApplicationLayer.Settings.Autosave;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Settings.ViewModels;
using Jalmenex.ExternalInterfaces;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Settings.Presenters;

public sealed class AutosaveSettingsPresenter
{
    private readonly ISelectDirectoryDialogService 
        _selectDirectoryDialogService;
    private readonly AutosaveProjectInfo _projectInfo;
    private readonly IDirectoryAvailabilityService 
        _directoryAvailabilityService;

    public AutosaveSettingsPresenter(
        AutosaveSettingsViewModel viewModel,
        ISelectDirectoryDialogService selectDirectoryDialogService,
        AutosaveProjectInfo projectInfo,
        IDirectoryAvailabilityService directoryAvailabilityService)
    {
        ViewModel = viewModel ?? throw new ArgumentNullException(nameof(viewModel));
        _selectDirectoryDialogService = selectDirectoryDialogService
            ?? throw new ArgumentNullException(nameof(selectDirectoryDialogService));
        // May be null; ApplyProjectDirectoryState treats null like a project without a file path.
        _projectInfo = projectInfo;
        _directoryAvailabilityService = directoryAvailabilityService
            ?? throw new ArgumentNullException(nameof(directoryAvailabilityService));

        SelectBackupDirectoryCommand = new RelayCommand(SelectBackupDirectory);

    }

    public AutosaveSettingsViewModel ViewModel { get; }

    public System.Windows.Input.ICommand SelectBackupDirectoryCommand { get; }

    public void LoadFrom(AutosaveSettings settings)
    {
        if (settings == null) throw new ArgumentNullException(nameof(settings));
        ApplyProjectDirectoryState();
        
        ViewModel.IsEnabled = settings.IsEnabled;
        ViewModel.PeriodMinutes = settings.PeriodMinutes;
        ViewModel.SaveToProjectDirectory = settings.SaveToProjectDirectory;
        ViewModel.BackupDirectory = settings.BackupDirectory;
    }

    public AutosaveSettings Apply() => AutosaveSettings.Create(
        ViewModel.IsEnabled,
        ViewModel.PeriodMinutes,
        ViewModel.SaveToProjectDirectory,
        ViewModel.BackupDirectory);

    private void SelectBackupDirectory()
    {
        var selectedDirectory = _selectDirectoryDialogService.SelectDirectory(
            ViewModel.BackupDirectory);
        // A null or blank result leaves the current backup directory unchanged.
        if (!string.IsNullOrWhiteSpace(selectedDirectory))
            ViewModel.BackupDirectory = selectedDirectory;
    }

    private void ApplyProjectDirectoryState()
    {
        if (_projectInfo == null || !_projectInfo.HasFilePath)
        {
            ViewModel.CanSelectProjectDirectory = true;
            ViewModel.ProjectDirectory = Brand.Current.AutosavePath;
            return;
        }

        // Example: a file path of C:\Work\relay.prj gives C:\Work. A drive root gives null and a
        // bare file name gives an empty string; both fall back to the default path.
        var projectDirectory = Path.GetDirectoryName(_projectInfo.FilePath);
        var isAvailable = !string.IsNullOrWhiteSpace(projectDirectory) &&
            _directoryAvailabilityService.IsAvailable(projectDirectory);

        ViewModel.CanSelectProjectDirectory = isAvailable;
        ViewModel.ProjectDirectory = isAvailable
            ? projectDirectory
            : Brand.Current.AutosavePath;
    }
}
