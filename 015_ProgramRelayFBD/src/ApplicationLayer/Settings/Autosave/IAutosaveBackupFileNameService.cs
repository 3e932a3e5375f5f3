namespace ProgramRelayFBD.ApplicationLayer.Settings.Autosave
{
    /// <summary>
    /// Создает имена файлов резервных копий автосохранения.
    /// </summary>
    public interface IAutosaveBackupFileNameService
    {
        /// <summary>
        /// Создает имя файла резервной копии для проекта.
        /// </summary>
        /// <param name="projectInfo">Информация о проекте.</param>
        /// <param name="fileNameIndex">Уникальный индекс файла в папке.</param>
        /// <returns>Имя файла резервной копии.</returns>
        string CreateFileName(AutosaveProjectInfo projectInfo, int fileNameIndex);
    }
}
