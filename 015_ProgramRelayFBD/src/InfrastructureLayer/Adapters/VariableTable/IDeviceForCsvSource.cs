using System;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.VariableTable;

/// <summary>
/// Устройство, которое несёт в себе таблицу переменных.
/// </summary>
public interface IDeviceForCsvSource
{
    /// <summary>
    /// Идентификатор устройства.
    /// </summary>
    public Guid DeviceId { get; }
}
