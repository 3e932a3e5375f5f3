using Jalmenex.ExternalInterfaces;
using System;
using System.IO;

namespace ProgramRelayFBD.ApplicationLayer.Settings.Autosave
{
    /// <summary>
    ///     <para>Сервис получения папки автосохранения.</para>
    /// </summary>
    public sealed class AutosaveBackupDirectoryService : IAutosaveBackupDirectoryService
    {
        private readonly IDirectoryAvailabilityService _directoryAvailabilityService;

        /// <summary>
        ///     <para>Создать <see cref="AutosaveBackupDirectoryService"/>.</para>
        /// </summary>
        /// <param name="directoryAvailabilityService">
        ///     <para>Доступность папки автосохранения.</para>
        ///     <para>Не может быть равным null.</para>
        /// </param>
        /// <exception cref="ArgumentNullException">
        ///     <para><paramref name="directoryAvailabilityService"/> равен null.</para>
        /// </exception>
        public AutosaveBackupDirectoryService(IDirectoryAvailabilityService directoryAvailabilityService)
        {
            _directoryAvailabilityService = directoryAvailabilityService ??
                                            throw new ArgumentNullException(nameof(directoryAvailabilityService));
        }

        /// <summary>
        ///     <para>Получить папку для хранения файлов автосохранения.</para>
        /// </summary>
        /// <param name="projectInfo">
        ///     <para>Информация о проекте.</para>
        ///     <para>Не может быть равным null.</para>
        /// </param>
        /// <param name="settings">
        ///     <para>Настройки автосохранения.</para>
        ///     <para>Не может быть равным null.</para>
        /// </param>
        /// <returns>
        ///     <para>Папка, в которую можно писать файлы автосохранения.</para>
        ///     <para>Может вернуть стандартную папку автосохранения в случае, когда выбранная папка недоступна (например, сетевой диск отсутствует).</para>
        /// </returns>
        /// <exception cref="ArgumentNullException">
        ///     <para><paramref name="projectInfo"/> равен null.</para>
        ///     <para><paramref name="settings"/> равен null.</para>
        /// </exception>
        /// <exception cref="InvalidOperationException">
        ///     <para>Ни выбранная, ни стандартная папки недоступны.</para>
        /// </exception>
        public AutosaveBackupDirectoryResolveResult Resolve(
            AutosaveProjectInfo projectInfo,
            AutosaveSettings settings)
        {
            if (projectInfo == null)
                throw new ArgumentNullException(nameof(projectInfo));

            if (settings == null)
                throw new ArgumentNullException(nameof(settings));

            // The preferred directory is the custom folder when saving to the project folder is
            // off. Otherwise it is the project's folder if the project has a path, or empty if it
            // does not.
            string selectedDirectory = ResolvePreferredDirectory(projectInfo, settings);
            // A blank preferred directory, as for an unsaved project, becomes the default before
            // any check and then counts as resolved, not as a fallback.
            selectedDirectory = string.IsNullOrWhiteSpace(selectedDirectory)
                ? Brand.Current.AutosavePath
                : selectedDirectory;

            if (CheckDirectoryIsAvailable(selectedDirectory))
                return AutosaveBackupDirectoryResolveResult.AsResolved(selectedDirectory);

            string defaultDirectory = Brand.Current.AutosavePath;

            // The comparison ignores case. If the selected directory already was the default,
            // checking it again is pointless, so this throws.
            if (string.Equals(selectedDirectory, defaultDirectory, StringComparison.OrdinalIgnoreCase))
                throw new InvalidOperationException("Autosave backup directory is not available");

            // Example: a project at D:\P\a.prj with project-folder saving, where D: is
            // unavailable, falls back to the default with reason ProjectDirectoryUnavailable.
            if (CheckDirectoryIsAvailable(defaultDirectory))
                return AutosaveBackupDirectoryResolveResult.AsDefault(
                    defaultDirectory,
                    GetDefaultReason(projectInfo, settings));

            throw new InvalidOperationException("Autosave backup directory is not available");
        }

        private static string ResolvePreferredDirectory(
            AutosaveProjectInfo projectInfo,
            AutosaveSettings settings)
        {
            if (settings.SaveToProjectDirectory == false)
                return settings.BackupDirectory;

            if (projectInfo.HasFilePath)
                return Path.GetDirectoryName(projectInfo.FilePath);

            // Empty means there is no preferred folder.
            return string.Empty;
        }

        private bool CheckDirectoryIsAvailable(string directoryPath)
        {
            return _directoryAvailabilityService.IsAvailable(directoryPath);
        }

        private static AutosaveBackupDirectoryDefaultReason GetDefaultReason(
            AutosaveProjectInfo projectInfo,
            AutosaveSettings settings)
        {
            // Only a saved project using its own folder reports ProjectDirectoryUnavailable, and
            // only that reason later switches project-folder saving off.
            if (!settings.SaveToProjectDirectory || !projectInfo.HasFilePath)
                return AutosaveBackupDirectoryDefaultReason.CustomDirectoryUnavailable;

            return AutosaveBackupDirectoryDefaultReason.ProjectDirectoryUnavailable;
        }
    }
}
