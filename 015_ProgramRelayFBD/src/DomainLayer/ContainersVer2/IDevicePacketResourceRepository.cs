namespace ProgramRelayFBD.DomainLayer.ContainersVer2
{
    /// <summary>
    /// Репозиторий ресурсов пакета обновления устройства.
    /// </summary>
    public interface IDevicePacketResourceRepository : IExtractDeviceResourcesService
    {
    }
}
