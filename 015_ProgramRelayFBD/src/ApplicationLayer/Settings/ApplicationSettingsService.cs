using System;

namespace ProgramRelayFBD.ApplicationLayer.Settings
{
    /// <summary>
    ///     <para>Сервис работы с настройками приложения.</para>
    /// </summary>
    public sealed class ApplicationSettingsService : IApplicationSettingsService
    {
        private readonly IApplicationSettingsRepository _settingsRepository;

        /// <summary>
        ///     <para>Создать <see cref="ApplicationSettingsService"/>.</para>
        /// </summary>
        /// <param name="settingsRepository">
        ///     <para>Место хранения настроек приложения.</para>
        /// </param>
        /// <exception cref="ArgumentNullException">
        ///     <para><paramref name="settingsRepository"/> равен null.</para>
        /// </exception>
        public ApplicationSettingsService(IApplicationSettingsRepository settingsRepository)
        {
            _settingsRepository = settingsRepository ?? throw new ArgumentNullException(nameof(settingsRepository));
        }

        /// <summary>
        ///     <para>Загрузить настройки.</para>
        /// </summary>
        /// <returns>
        ///     <para>Загруженные настройки приложения.</para>
        /// </returns>
        public ApplicationSettings Load() => _settingsRepository.Load();

        /// <summary>
        ///     <para>Сохранить настройки.</para>
        /// </summary>
        /// <param name="settings">
        ///     <para>Сохраняемые настройки приложения.</para>
        /// </param>
        /// <exception cref="ArgumentNullException">
        ///     <para><paramref name="settings"/> равен null.</para>
        /// </exception>
        public void Save(ApplicationSettings settings)
        {
            // A null value is rejected before it reaches the repository.
            if (settings == null)
                throw new ArgumentNullException(nameof(settings));

            _settingsRepository.Store(settings);
        }
    }
}
