namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    /// <summary>
    /// Предоставляет сервис для получения имени, которое не занято
    /// </summary>
    public interface IGetAvailableFileNameService
    {
        /// <summary>
        /// Возвращает имя, которое не занято. Порядок вычисления: если имя не занято - возвращает имя
        /// как есть.
        /// Если имя занято - добавляет к имени индекс
        /// </summary>
        public string Get(string fullFileName);

    }
}
