using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.FirmwareAggregate;

namespace ProgramRelayFBD.DomainLayer;
/// <summary>
/// Репозиторий ПО
/// </summary>
public interface IFirmwareRepository
{
    /// <summary>
    /// Загрузить встроенное ПО по описанию целевого устройства
    /// </summary>
    /// <param name="description">Описание</param>
    /// <returns>Встроенное ПО</returns>
    Firmware LoadByDeviceDescription(DeviceDescription description);

    /// <summary>
    /// Загрузить версию встроенного ПО по описанию целевого устройства
    /// </summary>
    /// <param name="description">Описание</param>
    /// <returns>Версия встроенного ПО</returns>
    FirmwareVersion LoadVersionOnlyByDeviceDescription(DeviceDescription description);
}
