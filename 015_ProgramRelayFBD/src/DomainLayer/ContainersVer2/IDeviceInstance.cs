/*
 * Device instance with a Guid, a container modificator and a mutable list of container
 * differences.
 */
using Jalmenex.ExternalInterfaces;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2;

/// <summary>
/// Экземпляр устройства
/// </summary>
public interface IDeviceInstance
{
    public Guid UniqueId { get; }
    uint ContainerModificator { get; }
    List<IModelInfo> ContainerDifferences { get; }
}
