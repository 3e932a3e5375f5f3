namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels
{
    /// <summary>
    /// Метаданные сетевой переменной
    /// </summary>
    public class NetworkVariableMetaDataStoreModel
    {
        /// <summary>
        /// Название переменной
        /// </summary>
        public string Name { get; init; }

        /// <summary>
        /// Тип данных сетевой переменной
        /// </summary>
        public int DataType { get; init; }

        /// <summary>
        /// Регистр переменной
        /// </summary>
        public uint Register { get; init; }

        /// <summary>
        /// Комментарий к переменной
        /// </summary>
        public string Comment { get; init; }

        /// <summary>
        /// Only conversion from the metadata is provided. DataType holds the enum's integer value,
        /// and Register is copied unchanged.
        /// </summary>
        internal static NetworkVariableMetaDataStoreModel From(Jalmenex.DeviceTemplates.DomainLayer.DeviceMetaDataVariable m)
        {
            return new NetworkVariableMetaDataStoreModel()
            {
                Name = m.VariableName,
                Comment = m.Comment,
                DataType = (int)m.VariableDataType,
                Register = m.VariableRegister
            };
        }
    }
}
