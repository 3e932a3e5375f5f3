using System;
using System.IO;

namespace ProgramRelayFBD.ApplicationLayer.Settings.Autosave
{
    /// <summary>
    ///     <para>Сервис создания имен файлов для автосохранения.</para>
    /// </summary>
    public sealed class AutosaveBackupFileNameService : IAutosaveBackupFileNameService
    {
        private const string AutosaveFileSuffix = "_autosave";
        private const string AutosaveFileExtension = ".owle";

        private static readonly char[] InvalidFileNameCharacters = Path.GetInvalidFileNameChars();

        /// <summary>
        ///     <para>Получить имя файла для переданной информации о проекте с учётом переданного индекса имени файла.</para>
        /// </summary>
        /// <param name="projectInfo">
        ///     <para>Информация о проекте.</para>
        ///     <para>Не может быть равным null.</para>
        /// </param>
        /// <param name="fileNameIndex">
        ///     <para>Индекс имени файла.</para>
        ///     <para>Не может быть отрицательным.</para>
        /// </param>
        /// <returns>
        ///     <para>Имя файла на основе предоставленной информации.</para>
        /// </returns>
        /// <exception cref="ArgumentNullException">
        ///     <para><paramref name="projectInfo"/> равен null.</para>
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException">
        ///     <para><paramref name="fileNameIndex"/> отрицательный.</para>
        /// </exception>
        /// <exception cref="ArgumentException">
        ///     <para>Имя автосохранения содержит недопустимые символы.</para>
        /// </exception>
        public string CreateFileName(AutosaveProjectInfo projectInfo, int fileNameIndex)
        {
            if (projectInfo == null)
                throw new ArgumentNullException(nameof(projectInfo));

            if (fileNameIndex < 0)
                throw new ArgumentOutOfRangeException(nameof(fileNameIndex), "File name index must not be negative");

            string baseFileName = projectInfo.AutosaveName;

            // The autosave name must be a bare file name. Any invalid file name character, such as
            // a path separator, throws.
            if (baseFileName.IndexOfAny(InvalidFileNameCharacters) >= 0)
                throw new ArgumentException("Project autosave name contains invalid file name characters", nameof(projectInfo));

            // An unsaved project always gets the plain name, whatever the index. Example: "Motor"
            // with index 0 gives "Motor_autosave.owle", and with index 2 gives
            // "Motor_autosave(2).owle".
            if (!projectInfo.HasFilePath || fileNameIndex <= 0)
                return $"{baseFileName}{AutosaveFileSuffix}{AutosaveFileExtension}";

            return $"{baseFileName}{AutosaveFileSuffix}({fileNameIndex}){AutosaveFileExtension}";
        }
    }
}
