using System;
using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.ApplicationLayer.Settings.Autosave
{
    /// <summary>
    ///     <para>Настройки автосохранения.</para>
    /// </summary>
    public sealed class AutosaveSettings
    {
        /// <summary>
        ///     <para>Минимальное количество минут, которое можно установить в качестве периода автосохранения.</para>
        /// </summary>
        public const int MinPeriodMinutes = 1;

        /// <summary>
        ///     <para>Максимальное количество минут, которое можно установить в качестве периода автосохранения.</para>
        /// </summary>
        public const int MaxPeriodMinutes = 120;

        /// <summary>
        /// The default of 5 must stay within 1 to 120, otherwise CreateDefaults would throw.
        /// </summary>
        private const int DefaultPeriodMinutes = 5;

        /// <summary>
        ///     <para>Признак того, что автосохранение включено.</para>
        /// </summary>
        public bool IsEnabled { get; }

        /// <summary>
        ///     <para>Период автосохранения в минутах.</para>
        /// </summary>
        public int PeriodMinutes { get; }

        /// <summary>
        ///     <para>Признак того, что необходимо сохранять резервные копии в папку с проектом.</para>
        /// </summary>
        public bool SaveToProjectDirectory { get; }

        /// <summary>
        ///     <para>Папка для сохранения резервных копий.</para>
        /// </summary>
        public string BackupDirectory { get; }

        private AutosaveSettings(bool isEnabled, int periodMinutes, bool saveToProjectDirectory, string backupDirectory)
        {
            // The period is validated before any field is set, so an out-of-range value such as 0
            // or 121 throws ArgumentOutOfRangeException and no instance is created.
            ThrowIfInvalidPeriod(periodMinutes);

            IsEnabled = isEnabled;
            PeriodMinutes = periodMinutes;
            SaveToProjectDirectory = saveToProjectDirectory;
            // A null backup directory throws, but an empty one is accepted and later treated as
            // having no preferred folder.
            BackupDirectory = backupDirectory ?? throw new ArgumentNullException(nameof(backupDirectory));
        }

        /// <summary>
        ///     <para>Создание настроек по умолчанию.</para>
        /// </summary>
        /// <param name="defaultBackupDirectory">
        ///     <para>Папка с резервными копиями по умолчанию.</para>
        /// </param>
        /// <returns>
        ///     <para>Настройки по умолчанию.</para>
        /// </returns>
        public static AutosaveSettings CreateDefaults(string defaultBackupDirectory)
        {
            // Defaults: enabled, every 5 minutes, saving to the project folder, with the given
            // directory as the custom folder.
            return new AutosaveSettings(true, DefaultPeriodMinutes, true, defaultBackupDirectory);
        }

        /// <summary>
        ///     <para>Создать экземпляр <see cref="AutosaveSettings"/>.</para>
        /// </summary>
        /// <param name="isEnabled">
        ///     <para>Признак того, что автосохранение включено.</para>
        /// </param>
        /// <param name="periodMinutes">
        ///     <para>Период автосохранения в минутах.</para>
        /// </param>
        /// <param name="saveToProjectDirectory">
        ///     <para>Признак того, что необходимо сохранять резервные копии в папку с проектом.</para>
        /// </param>
        /// <param name="backupDirectory">
        ///     <para>Папка для сохранения резервных копий.</para>
        /// </param>
        /// <returns>
        ///     <para>Новый экземпляр настроек автосохранения.</para>
        /// </returns>
        public static AutosaveSettings Create(
            bool isEnabled,
            int periodMinutes,
            bool saveToProjectDirectory,
            string backupDirectory)
        {
            return new AutosaveSettings(
                isEnabled,
                periodMinutes,
                saveToProjectDirectory,
                backupDirectory);
        }

        /// <summary>
        /// The validator's message becomes the exception message, so the text shown comes from
        /// AutosaveSettingsValidator.
        /// </summary>
        private static void ThrowIfInvalidPeriod(int periodMinutes)
        {
            ValidationResult validationResult =
                AutosaveSettingsValidator.ValidatePeriod(periodMinutes, MinPeriodMinutes, MaxPeriodMinutes);

            if (validationResult.IsSuccessful == false)
                throw new ArgumentOutOfRangeException(nameof(periodMinutes), validationResult.Message);
        }
    }
}
