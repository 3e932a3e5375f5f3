using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2;

/// <summary>
/// Репозиторий целевых устройств развертывания
/// </summary>
public interface IDeviceExtensionTargetRepository
{
    /// <summary>
    /// Получить все совместимые устройства развертывания
    /// </summary>
    /// <param name="description">Описание</param>
    /// <returns>Все совместимые устройства развертывания</returns>
    public IEnumerable<IDeviceTarget> GetCompatibleTargets(DeviceDescription description);

    /// <summary>
    /// Получить устройство по значению аппаратного параметра DEV
    /// </summary>
    /// <param name="hardwareDev">Значение аппаратного параметра DEV</param>
    /// <returns>Устройство</returns>
    public IDeviceTarget GetByDev(string hardwareDev);
}
