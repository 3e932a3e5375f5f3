using Jalmenex.ExternalInterfaces.Interfaces;

namespace ProgramRelayFBD.DomainLayer.DeviceInterfaces;

/// <summary>
/// Репозиторий устройств
/// </summary>
public interface IRs485DeviceRepository
{
    /// <summary>
    /// Загружает информацию об устройстве RS485 по заданному идентификатору
    /// </summary>
    /// <param name="deviceUId">Идентификатор устройства</param>
    /// <returns>Информация об устройстве RS485</returns>
    IRs485DeviceInfo GetByUniqueId(Guid deviceUId);
}
