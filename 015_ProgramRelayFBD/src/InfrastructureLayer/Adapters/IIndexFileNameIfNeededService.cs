namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    /// <summary>
    /// Yields the source name unchanged when no file exists with it.
    /// </summary>
    public interface IIndexFileNameIfNeededService
    {
        /// <summary>
        /// Если файл уже существует - возвращает новое имя файла с индексом.
        /// Иначе - возвращает исходное имя файла
        /// </summary>
        public string Index(string sourceFileName);
    }
}
