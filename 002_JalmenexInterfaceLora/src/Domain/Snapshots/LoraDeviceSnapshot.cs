using System;
using System.Collections.Generic;

namespace Jalmenex.InterfaceLora.Domain.Snapshots;

/// <summary>
/// Снимок модели устройства
/// </summary>
public sealed class LoraDeviceSnapshot
{
    /// <summary>
    /// Инициализирует экземпляр <see cref="LoraDeviceSnapshot"/>. 
    /// </summary>
    /// <param name="uniqueId">Уникальный идентификатор устройства.</param>
    /// <param name="pollingTime">Время опроса в мс.</param>
    /// <param name="timeout">Таймаут в мс.</param>
    /// <param name="attempts">Количество попыток.</param>
    /// <param name="address">Сетевой адрес.</param>
    /// <param name="variables">Переменные</param> 
    /// <param name="startDataTransmissionVariableId">Переменная включения/запуска передачи данных</param>
    public LoraDeviceSnapshot(Guid uniqueId, uint pollingTime, uint timeout, uint attempts, uint address,
        IReadOnlyCollection<LoraVariableSnapshot> variables, Guid startDataTransmissionVariableId)
    {
        // Values are kept exactly as passed. Zero polling time, timeout or attempts and an empty
        // variable collection are not checked here.
        UniqueId = uniqueId;
        PollingTime = pollingTime;
        Timeout = timeout;
        Attempts = attempts;
        Address = address;
        // The collection reference is stored as is.
        Variables = variables;
        // The start-data-transmission variable id from the constructor is exposed as
        // StatusVariableId, so both names refer to the same value.
        StatusVariableId = startDataTransmissionVariableId;
    }

    /// <summary>
    /// Уникальный идентификатор устройства.
    /// </summary>
    public Guid UniqueId { get; }

    /// <summary>
    /// Время опроса в мс.
    /// </summary>
    public uint PollingTime { get; }

    /// <summary>
    /// Таймаут в мс
    /// </summary>
    public uint Timeout { get; }

    /// <summary>
    /// Количество попыток
    /// </summary>
    public uint Attempts { get; }

    /// <summary>
    /// Сетевой адрес
    /// </summary>
    public uint Address { get; }

    /// <summary>
    /// Переменные
    /// </summary>
    public IReadOnlyCollection<LoraVariableSnapshot> Variables { get; }
    
    /// <summary>
    /// Идентификатор переменной состояния
    /// </summary>
    public Guid StatusVariableId { get; }
}
