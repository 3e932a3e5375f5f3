namespace ProgramRelayFBD.DomainLayer.ContainersVer2.ValueObjects
{

    /// <summary>
    /// Используется для хранения имени контейнера и измененного в нем параметра
    /// </summary>
    public class ChangedParameterFromContainer
    {

        /// <summary>
        /// Имя контейнера
        /// </summary>
        public string ContainerName { get; }

        /// <summary>
        /// Юид параметра
        /// </summary>
        public int ParameterUId { get; }

        /// <summary>
        /// Название параметра
        /// </summary>
        public string PropertyName { get; }

        /// <summary>
        /// Значение параметра
        /// </summary>
        public string Value { get; }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="containerName">Имя контейнера</param>
        /// <param name="parameterUId">Юид параметра</param>
        /// <param name="propertyName">Название параметра</param>
        /// <param name="value">Значение параметра</param>
        public ChangedParameterFromContainer(string containerName, int parameterUId, string propertyName, string value)
        {
            // Values are stored as given with no checks, so null names or values are accepted.
            // Value stays a string whatever the parameter type, and the object cannot change after
            // construction.
            ContainerName = containerName;
            ParameterUId = parameterUId;
            PropertyName = propertyName;
            Value = value;
        }

    }
}
