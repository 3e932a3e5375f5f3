using System;

namespace ProgramRelayFBD.ApplicationLayer.Settings.Autosave
{
    /// <summary>
    ///     <para>Ключ сессии автосохранения.</para>
    /// </summary>
    /// <remarks>
    ///     <para>При создании ключа для сессии будет вычисляться хэш с учётом переданной <paramref name="directory"/>.
    ///     Пустые строки и строки состоящие из пробелов будут идентичны.</para>
    /// </remarks>
    public sealed class AutosaveSessionKey : IEquatable<AutosaveSessionKey>
    {
        /// <summary>
        ///     <para>Папка для сохранения резервных копий.</para>
        /// </summary>
        public string Directory { get; }

        /// <summary>
        ///     <para>Идентификатор проекта.</para>
        /// </summary>
        public Guid ProjectId { get; }

        /// <summary>
        ///     <para>Признак наличия имени файла для проекта.</para>
        /// </summary>
        public bool HasFilePath { get; }

        /// <summary>
        ///     <para>Название автосохранения.</para>
        /// </summary>
        public string AutosaveName { get; }

        /// <summary>
        ///     <para>Создать <see cref="AutosaveSessionKey"/>.</para>
        /// </summary>
        /// <param name="directory">
        ///     <para>Папка для хранения резервных копий.</para>
        ///     <para>Не может быть равным null, пустым или состоящим из пробелов.</para>
        /// </param>
        /// <param name="projectId">
        ///     <para>Идентификатор проекта.</para>
        /// </param>
        /// <param name="hasFilePath">
        ///     <para>Признак наличия имени файла для проекта.</para>
        /// </param>
        /// <param name="autosaveName">
        ///     <para>Название автосохранения.</para>
        ///     <para>Не может быть равным null, пустым или состоящим из пробелов.</para>
        /// </param>
        /// <exception cref="ArgumentException">
        ///     <para><paramref name="directory"/> равен null, пуст или состоит из пробелов.</para>
        ///     <para><paramref name="projectId"/> пуст.</para>
        ///     <para><paramref name="autosaveName"/> равен null, пуст или состоит из пробелов.</para>
        /// </exception>
        public AutosaveSessionKey(string directory, Guid projectId, bool hasFilePath, string autosaveName)
        {
            // Directory is checked and assigned before the other arguments are validated, but a
            // later failure still throws, so no partial key escapes.
            if (string.IsNullOrWhiteSpace(directory))
                throw new ArgumentException("Value cannot be null or whitespace", nameof(directory));

            Directory = directory;

            if (projectId == Guid.Empty)
                throw new ArgumentException("Project id must not be empty", nameof(projectId));

            if (string.IsNullOrWhiteSpace(autosaveName))
                throw new ArgumentException("Autosave name must not be empty", nameof(autosaveName));

            ProjectId = projectId;
            HasFilePath = hasFilePath;
            AutosaveName = autosaveName;
        }

        /// <summary>
        ///     <para>Сравнение с другим ключом.</para>
        /// </summary>
        /// <param name="other">
        ///     <para>Ключ для сравнения.</para>
        /// </param>
        /// <returns>
        ///     <para>Значение true, если <paramref name="other"/> идентичен данному ключу.</para>
        /// </returns>
        public bool Equals(AutosaveSessionKey other)
        {
            if (other == null)
                return false;

            // Directory and name are compared ignoring case, so "C:\Backup" and "c:\backup"
            // produce the same key and the same session is reused.
            return string.Equals(Directory, other.Directory, StringComparison.OrdinalIgnoreCase) &&
                   ProjectId == other.ProjectId &&
                   HasFilePath == other.HasFilePath &&
                   string.Equals(AutosaveName, other.AutosaveName, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        ///     <para>Сравнение с другим ключом.</para>
        /// </summary>
        /// <param name="obj">
        ///     <para>Объект для сравнения.</para>
        /// </param>
        /// <returns>
        ///     <para>Значение true, если объект идентичен данному ключу.</para>
        /// </returns>
        public override bool Equals(object obj)
        {
            return Equals(obj as AutosaveSessionKey);
        }

        /// <summary>
        ///     <para>Получить хеш-код для данного ключа.</para>
        /// </summary>
        /// <returns>
        ///     <para>Хеш-код данного ключа.</para>
        /// </returns>
        public override int GetHashCode()
        {
            // Hashing uses the same case-insensitive comparer as Equals, so equal keys always have
            // equal hash codes. Changing one without the other breaks dictionary lookups.
            return HashCode.Combine(
                StringComparer.OrdinalIgnoreCase.GetHashCode(Directory),
                ProjectId,
                HasFilePath,
                StringComparer.OrdinalIgnoreCase.GetHashCode(AutosaveName));
        }
    }
}
