namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    /// <summary>
    /// Сервис получения имен файлов в каталоге по маске 
    /// </summary>
    public interface IGetFileNamesByPattern
    {
        /// <summary>
        /// Получает массив имен файлов из каталога по маске 
        /// </summary>
        /// <param name="directory">Каталог</param>
        /// <param name="searchPattern">Маска</param>
        /// <returns>Массив имён файлов</returns>
        public string[] GetFileNamesFromDirectory(string directory, string searchPattern);
    }
}
