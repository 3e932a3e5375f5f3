using System;
using System.IO;

namespace ProgramRelayFBD.ApplicationLayer.Settings.Autosave
{
    /// <summary>
    ///     <para>Информация о проекте для автосохранения.</para>
    /// </summary>
    public sealed class AutosaveProjectInfo
    {
        /// <summary>
        ///     <para>Название несохранённого проекта.</para>
        /// </summary>
        public const string UnsavedProjectName = "Project";

        /// <summary>
        ///     <para>Идентификатор проекта.</para>
        /// </summary>
        public Guid ProjectId { get; }

        /// <summary>
        ///     <para>Путь к файлу проекта.</para>
        /// </summary>
        public string FilePath { get; }

        /// <summary>
        ///     <para>Название автосохранения.</para>
        /// </summary>
        public string AutosaveName { get; }

        /// <summary>
        ///     <para>Проверить наличие пути к файлу проекта.</para>
        /// </summary>
        public bool HasFilePath => !string.IsNullOrWhiteSpace(FilePath);

        /// <summary>
        /// Every instance has a non-empty id and a non-blank autosave name. FilePath may be empty.
        /// </summary>
        private AutosaveProjectInfo(Guid projectId, string filePath, string autosaveName)
        {
            if (projectId == Guid.Empty)
                throw new ArgumentException("Project id must not be empty", nameof(projectId));

            if (string.IsNullOrWhiteSpace(autosaveName))
                throw new ArgumentException("Autosave name must not be empty", nameof(autosaveName));

            ProjectId = projectId;
            FilePath = filePath;
            AutosaveName = autosaveName;
        }

        /// <summary>
        ///     <para>Создать экземпляр <see cref="AutosaveProjectInfo"/> для сохранённого проекта.</para>
        /// </summary>
        /// <param name="projectId">
        ///     <para>Идентификатор проекта.</para>
        /// </param>
        /// <param name="filePath">
        ///     <para>Путь к файлу проекта.</para>
        ///     <para>Не может быть равным null, пустым или состоящим из пробелов.</para>
        /// </param>
        /// <returns>
        ///     <para>Новый экземпляр <see cref="AutosaveProjectInfo"/>.</para>
        /// </returns>
        /// <exception cref="ArgumentException">
        ///     <para><paramref name="projectId"/> пуст.</para>
        ///     <para><paramref name="filePath"/> равен null, пустой или состоит из пробелов.</para>
        ///     <para>Путь проекта не содержит имя файла.</para>
        /// </exception>
        public static AutosaveProjectInfo FromSavedProject(Guid projectId, string filePath)
        {
            if (string.IsNullOrWhiteSpace(filePath))
                throw new ArgumentException("Project file path must not be empty", nameof(filePath));

            // Example: C:\Work\Line1.prj gives "Line1". A path that ends in a separator gives an
            // empty name and throws.
            string autosaveName = Path.GetFileNameWithoutExtension(filePath);
            if (string.IsNullOrWhiteSpace(autosaveName))
                throw new ArgumentException("Project file path must contain a file name", nameof(filePath));

            return new AutosaveProjectInfo(projectId, filePath, autosaveName);
        }

        /// <summary>
        ///     <para>Создать экземпляр <see cref="AutosaveProjectInfo"/> для несохранённого проекта.</para>
        /// </summary>
        /// <param name="projectId">
        ///     <para>Идентификатор проекта.</para>
        /// </param>
        /// <returns>
        ///     <para>Новый экземпляр <see cref="AutosaveProjectInfo"/>.</para>
        /// </returns>
        /// <exception cref="ArgumentException">
        ///     <para><paramref name="projectId"/> пуст.</para>
        /// </exception>
        public static AutosaveProjectInfo FromUnsavedProject(Guid projectId)
        {
            // All unsaved projects share the name "Project" and an empty path, so only ProjectId
            // tells them apart.
            return new AutosaveProjectInfo(projectId, string.Empty, UnsavedProjectName);
        }
    }
}
