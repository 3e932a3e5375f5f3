/*
 * Builds the autosave section of the settings dialog. Create reads the project info from the
 * context once, then builds a presenter from a new view model, a directory picker tied to the
 * owner window, that project info and the injected availability service. It wraps the presenter in
 * an ApplicationSettingsSection, passing delegates that load the presenter from the current
 * settings, return settings carrying the presenter's applied values, and report an error whenever
 * the view model's Error text is not empty.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using ProgramRelayFBD.ApplicationLayer.Settings.Autosave;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Settings.Presenters;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Settings.ViewModels;
using ProgramRelayFBD.InfrastructureLayer.Details;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Settings
{
    internal sealed class AutosaveSettingsSectionFactory : IApplicationSettingsSectionFactory
    {
        private readonly IDirectoryAvailabilityService _directoryAvailabilityService;

        public AutosaveSettingsSectionFactory(IDirectoryAvailabilityService directoryAvailabilityService)
        {
            _directoryAvailabilityService = directoryAvailabilityService
                                            ?? throw new ArgumentNullException(nameof(directoryAvailabilityService));
        }

        public IApplicationSettingsSection Create(
            IProjectContext projectContext,
            IWin32Window owner)
        {
            var projectInfo = projectContext.GetProjectInfo();

            var presenter = new AutosaveSettingsPresenter(
                new AutosaveSettingsViewModel(),
                new SelectDirectoryDialogService(owner),
                projectInfo,
                _directoryAvailabilityService);

            // The error delegate reads the view model each time it is called, so it reflects the
            // latest validation rather than the state at creation.
            return new ApplicationSettingsSection(
                Resources.Autosave,
                presenter,
                settings => presenter.LoadFrom(settings.AutosaveSettings),
                settings => settings.WithAutosaveSettings(presenter.Apply()),
                () => !string.IsNullOrEmpty(presenter.ViewModel.Error),
                presenter.ViewModel);
        }
    }
}
