using Jalmenex.ExternalInterfaces;

namespace ProgramRelayFBD.DomainLayer.DeviceInterfaces;

/// <summary>
/// Репозиторий интерфейса RS485
/// </summary>
public interface IRs485InterfaceRepository
{
    /// <summary>
    /// Получить информацию об интерфейсе по его уникальному идентификатору
    /// </summary>
    /// <param name="interfaceUId">Уникальный идентификатор интерфейса устройства</param>
    /// <returns>Информация об интерфейсе устройства RS485</returns>
    IRs485InterfaceInfo GetByUniqueId(Guid interfaceUId);
}
