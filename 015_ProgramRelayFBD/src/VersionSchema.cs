namespace ProgramRelayFBD
{
    /// <summary>
    /// Класс, описывающий версию
    /// </summary>
    public class VersionSchema
    {
        /// <summary>
        /// Plain data record for one firmware version entry, with Id, Version and the handler name.
        /// </summary>
        private string id;
        private string version;
        private string prHandler;
        /// <summary>
        /// Идентификатор версии
        /// </summary>
        public string Id { get { return id; } set { id = value; } }

        /// <summary>
        /// Наименование версии
        /// </summary>
        public string Version { get { return version; } set { version = value; } }

        /// <summary>
        /// Обработчик версии для конкретного девайса
        /// </summary>
        public string PrHandler { get { return prHandler; } set { prHandler = value; } }

        /// <summary>
        /// конструктор
        /// </summary>
        public VersionSchema()
        {

        }

        /// <summary>
        /// конструктор
        /// </summary>
        /// <param name="id">уникальный идентфикатор версии</param>
        /// <param name="version">имя версии</param>
        public VersionSchema(string id, string version)
        {
            // PrHandler is left null by this constructor.
            this.id = id;
            this.version = version;
        }

        /// <summary>
        /// переопределение метода вывода информации о версии
        /// </summary>
        /// <returns>строка для вывода информации о версии</returns>
        public override string ToString()
        {
            // PrHandler is not included in the text.
            return "Id = " + this.id + ", Version = " + this.version;
        }

    }
}
