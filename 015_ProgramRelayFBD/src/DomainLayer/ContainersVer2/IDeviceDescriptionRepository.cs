/*
 * Provides device descriptions and device family systems, either for the main device alone or for
 * all devices.
 */
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.ContainersVer2;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2;

/// <summary>
/// Репозиторий описаний целевых устройств
/// </summary>
public interface IDeviceDescriptionRepository
{
    Jalmenex.ProgrammableRelay.DeviceDescription LoadMainDeviceDescription();

    IEnumerable<Jalmenex.ProgrammableRelay.DeviceDescription> LoadAllDevicesDescription();

    Jalmenex.ProgrammableRelay.ContainersVer2.ContainersVer2System LoadMainDeviceFamily();

    IEnumerable<Jalmenex.ProgrammableRelay.ContainersVer2.ContainersVer2System> LoadAllDevicesFamilies();
    /// <summary>
    /// Looks up a single description by its DEV value.
    /// </summary>
    Jalmenex.ProgrammableRelay.DeviceDescription LoadDeviceDescriptionByDev(string dev);
}
