using Jalmenex.ExternalInterfaces;
using System;
using System.Threading.Tasks;

namespace ProgramRelayFBD.ApplicationLayer.Settings.Autosave
{
    /// <summary>
    ///     <para>Сервис активации автосохранения.</para>
    /// </summary>
    public sealed class AutosaveActivationService : IAutosaveActivationService
    {
        private readonly IApplicationSettingsRepository _settingsRepository;
        private readonly IAutosaveTimerService _timerService;

        /// <summary>
        ///     <para>Создать <see cref="AutosaveActivationService"/>.</para>
        /// </summary>
        /// <param name="settingsRepository">
        ///     <para>Место хранения настроек приложения.</para>
        /// </param>
        /// <param name="timerService">
        ///     <para>Сервис работы с таймером автосохранения.</para>
        /// </param>
        /// <exception cref="ArgumentNullException">
        ///     <para><paramref name="settingsRepository"/> равен null.</para>
        ///     <para><paramref name="timerService"/> равен null.</para>
        /// </exception>
        public AutosaveActivationService(
            IApplicationSettingsRepository settingsRepository,
            IAutosaveTimerService timerService)
        {
            _settingsRepository = settingsRepository ?? throw new ArgumentNullException(nameof(settingsRepository));
            _timerService = timerService ?? throw new ArgumentNullException(nameof(timerService));
        }

        /// <summary>
        ///     <para>Применить текущие настройки автосохранения.</para>
        /// </summary>
        /// <param name="context">
        ///     <para>Контекст проекта.</para>
        /// </param>
        /// <param name="showingMessage">
        ///     <para>Отображаемое сообщение.</para>
        /// </param>
        /// <exception cref="ArgumentNullException">
        ///     <para><paramref name="context"/> равен null.</para>
        ///     <para><paramref name="showingMessage"/> равен null.</para>
        /// </exception>
        public void ApplyCurrentSettings(IProjectContext context, IShowingMessage showingMessage)
        {
            // Both arguments are checked here, although they are only passed on to the timer
            // service.
            if (context == null)
                throw new ArgumentNullException(nameof(context));

            if (showingMessage == null)
                throw new ArgumentNullException(nameof(showingMessage));

            // Settings are read fresh on each call, so this must be called again after settings
            // change for the timer to pick them up.
            ApplicationSettings applicationSettings = _settingsRepository.Load();
            AutosaveSettings autosaveSettings = applicationSettings.AutosaveSettings;

            _timerService.Apply(autosaveSettings, context, showingMessage);
        }

        /// <summary>
        ///     <para>Остановить автосохранение.</para>
        /// </summary>
        /// <returns>
        ///     <para>Task, представляющий асинхронную операцию.</para>
        /// </returns>
        public Task StopAsync() => _timerService.StopAsync();
    }
}
