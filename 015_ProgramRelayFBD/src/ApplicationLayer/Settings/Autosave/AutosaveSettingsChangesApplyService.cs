/*
 * Decides whether changed autosave settings require the timer service to reapply them. Any null
 * argument is first rejected with ArgumentNullException.
 */
using System;
using Jalmenex.ExternalInterfaces;

namespace ProgramRelayFBD.ApplicationLayer.Settings.Autosave
{
    public sealed class AutosaveSettingsChangesApplyService : IAutosaveSettingsChangesApplyService
    {
        private readonly IAutosaveTimerService _timerService;

        public AutosaveSettingsChangesApplyService(IAutosaveTimerService timerService)
        {
            _timerService = timerService ?? throw new ArgumentNullException(nameof(timerService));
        }

        public void ApplyChangedSettings(
            AutosaveSettings previousSettings,
            AutosaveSettings settings,
            IProjectContext context,
            IShowingMessage showingMessage)
        {
            if (previousSettings == null)
            {
                throw new ArgumentNullException(nameof(previousSettings));
            }

            if (settings == null)
            {
                throw new ArgumentNullException(nameof(settings));
            }

            if (context == null)
            {
                throw new ArgumentNullException(nameof(context));
            }

            if (showingMessage == null)
            {
                throw new ArgumentNullException(nameof(showingMessage));
            }

            // The timer is left alone only when the old and new settings are both enabled, a
            // project is open and the period is unchanged. A change to other fields, such as the
            // backup directory, then does not restart it. Every other case goes to the timer
            // service, which starts or stops scheduling.
            if (
                !settings.IsEnabled ||
                context.GetProjectInfo() == null ||
                !previousSettings.IsEnabled ||
                previousSettings.PeriodMinutes != settings.PeriodMinutes)
            {
                _timerService.Apply(settings, context, showingMessage);
            }
        }
    }
}
