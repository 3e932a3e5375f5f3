using Jalmenex.ExternalInterfaces.Interfaces;

namespace ProgramRelayFBD.DomainLayer.DeviceInterfaces;

/// <summary>
/// Репозиторий
/// </summary>
public interface IModbusVariableRepository
{
    /// <summary>
    /// Получить переменную по уникальному идентификатору
    /// </summary>
    IModbusDeviceVariable GetByUniqueId(Guid variableModelUId);
}
