namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    /// <summary>
    /// Сервис для перемещения файла
    /// </summary>
    public interface IMoveFileService
    {
        /// <summary>
        /// Перемещает файл из одного расположения в другое
        /// </summary>
        public void Move(string sourceFileName, string destinationFileName);
    }
}
