using ProgramRelayFBD.ApplicationLayer.Settings.Autosave;
using System;

namespace ProgramRelayFBD.ApplicationLayer.Settings
{
    /// <summary>
    ///     <para>Настройки приложения.</para>
    /// </summary>
    public sealed class ApplicationSettings
    {
        /// <summary>
        ///     <para>Получить настройки автосохранения.</para>
        /// </summary>
        public AutosaveSettings AutosaveSettings { get; }

        /// <summary>
        ///     <para>Создать <see cref="ApplicationSettings"/>.</para>
        /// </summary>
        /// <param name="autosaveSettings">
        ///     <para>Необходимые действия для реализации функций автосохранения.</para>
        /// </param>
        /// <exception cref="ArgumentNullException">
        ///     <para><paramref name="autosaveSettings"/> равен null.</para>
        /// </exception>
        public ApplicationSettings(AutosaveSettings autosaveSettings)
        {
            // AutosaveSettings is never null afterwards, so callers can read it without checking.
            AutosaveSettings = autosaveSettings ?? throw new ArgumentNullException(nameof(autosaveSettings));
        }

        /// <summary>
        ///     <para>Замена настроек автосохранения.</para>
        /// </summary>
        /// <param name="autosaveSettings">
        ///     <para>Необходимые действия для реализации функций автосохранения.</para>
        /// </param>
        /// <returns>
        ///     <para>Копия объекта <see cref="ApplicationSettings"/> с новыми настройками автосохранения.</para>
        /// </returns>
        public ApplicationSettings WithAutosaveSettings(AutosaveSettings autosaveSettings) => new ApplicationSettings(autosaveSettings);

        /// <summary>
        ///     <para>Создание настроек по умолчанию.</para>
        /// </summary>
        /// <param name="defaultBackupDirectory">
        ///     <para>Папка с резервными копиями по умолчанию.</para>
        /// </param>
        /// <returns>
        ///     <para>Настройки приложения по умолчанию.</para>
        /// </returns>
        /// <see cref="AutosaveSettings.CreateDefaults(string)"/>
        public static ApplicationSettings CreateDefaults(string defaultBackupDirectory)
        {
            // The defaults come entirely from the autosave defaults. A null directory throws
            // there.
            return new ApplicationSettings(
                AutosaveSettings.CreateDefaults(defaultBackupDirectory));
        }
    }
}
