using System;

namespace ProgramRelayFBD.ApplicationLayer.Settings.Autosave
{
    /// <summary>
    ///     <para>Результат разрешения папки сохранения резервной копии.</para>
    /// </summary>
    public sealed class AutosaveBackupDirectoryResolveResult
    {
        /// <summary>
        ///     <para>Подходящая (доступная) папка.</para>
        /// </summary>
        public string Directory { get; }

        /// <summary>
        ///     <para>Признак того, что использована папка по умолчанию.</para>
        /// </summary>
        public bool UsedDefaultDirectory => DefaultReason is not AutosaveBackupDirectoryDefaultReason.None;

        /// <summary>
        ///     <para>Получить причину использования папки по умолчанию.</para>
        /// </summary>
        public AutosaveBackupDirectoryDefaultReason DefaultReason { get; }

        /// <summary>
        ///     <para>Признак того, что настройки автосохранения нужно обновить.</para>
        /// </summary>
        public bool ShouldUpdateSettings => UsedDefaultDirectory;

        /// <summary>
        ///     <para>Признак того, что настройка сохранения резервной копии в папку проекта должна быть отключена автоматически.</para>
        ///     <para>Свойство равно true, когда выбранная резервная папка проекта недоступна и автоматический переход на дефолтную папку был произведён.</para>
        /// </summary>
        public bool ShouldDisableSaveToProjectDirectory =>
            DefaultReason == AutosaveBackupDirectoryDefaultReason.ProjectDirectoryUnavailable;

        /// <summary>
        /// The constructor is private so that only AsResolved and AsDefault can build a result. A
        /// DefaultReason of None therefore always means the preferred directory was used.
        /// </summary>
        private AutosaveBackupDirectoryResolveResult(
            string directory,
            AutosaveBackupDirectoryDefaultReason defaultReason)
        {
            // A blank directory throws from both factories.
            if (string.IsNullOrWhiteSpace(directory))
                throw new ArgumentException("Directory must not be empty", nameof(directory));

            Directory = directory;
            DefaultReason = defaultReason;
        }

        /// <summary>
        ///     <para>Создать результат, когда исходная папка проекта оказалась доступной.</para>
        /// </summary>
        /// <param name="directory">
        ///     <para>Тестовая папка для сохранения резервной копии автосохранения проекта.</para>
        /// </param>
        public static AutosaveBackupDirectoryResolveResult AsResolved(string directory)
        {
            // This result has no default reason, so it never triggers a settings update.
            return new AutosaveBackupDirectoryResolveResult(
                directory,
                AutosaveBackupDirectoryDefaultReason.None);
        }

        /// <summary>
        ///     <para>Создать результат, когда использована папка по умолчанию.</para>
        /// </summary>
        /// <param name="directory">
        ///     <para>Папка по умолчанию для сохранения резервной копии автосохранения проекта.</para>
        /// </param>
        /// <param name="defaultReason">
        ///     <para>Причина использования папки по умолчанию.</para>
        /// </param>
        /// <returns>
        ///     <para>Новый экземпляр <see cref="AutosaveBackupDirectoryResolveResult"/>,
        ///         представляющий результат с использованием папки по умолчанию.</para>
        /// </returns>
        /// <exception cref="ArgumentException">
        ///     <para><paramref name="defaultReason"/> является <see cref="AutosaveBackupDirectoryDefaultReason.None"/>.</para>
        /// </exception>
        public static AutosaveBackupDirectoryResolveResult AsDefault(
            string directory,
            AutosaveBackupDirectoryDefaultReason defaultReason)
        {
            // None is reserved for AsResolved. Allowing it here would make UsedDefaultDirectory
            // false for a fallback.
            if (defaultReason == AutosaveBackupDirectoryDefaultReason.None)
                throw new ArgumentException("Default reason must be specified", nameof(defaultReason));

            return new AutosaveBackupDirectoryResolveResult(directory, defaultReason);
        }
    }
}
