namespace ProgramRelayFBD.ApplicationLayer.Settings
{
    /// <summary>
    /// Сервис для работы с настройками <see cref="ApplicationSettings"/>.
    /// </summary>
    public interface IApplicationSettingsRepository
    {
        /// <summary>
        /// Persists application settings.
        /// </summary>
        void Store(ApplicationSettings settings);

        /// <summary>
        /// Loads the stored application settings.
        /// </summary>
        ApplicationSettings Load();
    }
}
