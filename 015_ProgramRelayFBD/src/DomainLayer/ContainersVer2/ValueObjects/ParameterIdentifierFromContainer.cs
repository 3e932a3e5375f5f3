namespace ProgramRelayFBD.DomainLayer.ContainersVer2.ValueObjects
{

    /// <summary>
    /// Хранит id параметра, id контейнера, его значения для defaultValue и maxValue
    /// </summary>
    public class ParameterIdentifierFromContainer
    {
        /// <summary>
        /// Параметр id
        /// </summary>
        public int ParameterId { get; }

        /// <summary>
        /// Id контейнера, к которому принадлежит сравниваемый параметр 
        /// </summary>
        public int ContainerId { get; }

        /// <summary>
        /// Значение параметра по умолчанию
        /// </summary>
        public int? DefaultValue { get; }

        /// <summary>
        /// Максимальное значение параметра
        /// </summary>
        public int? MaxValue { get; }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="parameterId">Параметр id</param>
        /// <param name="containerId">Id контейнера</param>
        /// <param name="defaultValue">Значения default value для параметра</param>
        /// <param name="maxValue">Значения max value для параметра</param>
        public ParameterIdentifierFromContainer(int parameterId, int containerId, int? defaultValue, int? maxValue)
        {
            // Stored without validation. DefaultValue and MaxValue may each be null, and nothing
            // here requires DefaultValue to be no greater than MaxValue. All properties are
            // read-only after construction.
            ParameterId = parameterId;
            ContainerId = containerId;
            DefaultValue = defaultValue;
            MaxValue = maxValue;
        }

    }
}
