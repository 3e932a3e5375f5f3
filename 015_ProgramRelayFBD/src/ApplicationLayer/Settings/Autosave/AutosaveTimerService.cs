/*
 * Drives autosave through a timer. Apply starts the timer with the configured period and the
 * autosave action, or stops scheduling when autosave is disabled or no project is open. StopAsync
 * awaits the timer's stop call and only then clears the session repository.
 */
using System;
using System.Threading.Tasks;
using Jalmenex.ExternalInterfaces;

namespace ProgramRelayFBD.ApplicationLayer.Settings.Autosave
{
    public sealed class AutosaveTimerService : IAutosaveTimerService
    {
        private readonly IAutosaveTimer _timer;
        private readonly IAutosaveAction _autosaveAction;
        private readonly IAutosaveSessionRepository _sessionRepository;

        public AutosaveTimerService(
            IAutosaveTimer timer,
            IAutosaveAction autosaveAction,
            IAutosaveSessionRepository sessionRepository)
        {
            _timer = timer ?? throw new ArgumentNullException(nameof(timer));
            _autosaveAction = autosaveAction ?? throw new ArgumentNullException(nameof(autosaveAction));
            _sessionRepository = sessionRepository ?? throw new ArgumentNullException(nameof(sessionRepository));
        }

        public void Apply(
            AutosaveSettings settings,
            IProjectContext context,
            IShowingMessage showingMessage)
        {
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

            // Checked after the null guards: disabled settings or a missing project stop
            // scheduling instead of starting it.
            if (!settings.IsEnabled || context.GetProjectInfo() == null)
            {
                _timer.StopScheduling();
                return;
            }

            // The period is passed as a TimeSpan (5 minutes gives 00:05:00), along with a callback
            // that runs the autosave action with the context and showingMessage captured here.
            _timer.Start(
                TimeSpan.FromMinutes(settings.PeriodMinutes),
                () => _autosaveAction.ExecuteAsync(context, showingMessage));
        }

        public async Task StopAsync()
        {
            // ConfigureAwait(false) lets the clear run on any thread; Clear is skipped if the
            // awaited stop throws.
            await _timer.StopSchedulingAndWaitCurrentAsync().ConfigureAwait(false);
            _sessionRepository.Clear();
        }
    }
}
