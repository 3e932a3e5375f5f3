namespace ProgramRelayFBD.DomainLayer.ContainersVer2.DeviceSettings;

/// <summary>
/// Номер экземпляра контейнера у экземпляра прибора: его модификатор контейнеров, 0 у основного
/// прибора.
/// </summary>
public sealed class DefineContainerInstanceNumberService
{
    public int DefineByDeviceInstance(IDeviceInstance deviceInstance)
    {
        return (int)(deviceInstance ?? throw new ArgumentNullException(nameof(deviceInstance))).ContainerModificator;
    }
}
