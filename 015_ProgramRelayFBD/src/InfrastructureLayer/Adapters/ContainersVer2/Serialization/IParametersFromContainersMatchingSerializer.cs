namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization
{
    /// <summary>
    /// Сериализатор кэша сопоставления параметров
    /// </summary>
    public interface IParametersFromContainersMatchingSerializer
    {
        /// <summary>
        /// Десериализует информацию о сопоставлении параметров
        /// </summary>
        /// <exception cref="OutOfMemoryException"></exception>
        void Deserialize(IParametersFromContainersMatchingDataSerializer serializer);
    }
}
