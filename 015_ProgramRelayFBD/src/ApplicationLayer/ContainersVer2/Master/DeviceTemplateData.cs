using ProgramRelayFbd.Messages;
using System.Collections.Generic;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.Master;

/// <summary>
/// Данные шаблона устройства.
/// </summary>
internal sealed class DeviceTemplateData
{
    /// <summary>
    /// Данные устройства ведомой подсистемы.
    /// </summary>
    public SlaveDeviceData DeviceData { get; }

    /// <summary>
    /// Переменные устройства ведомой подсистемы.
    /// </summary>
    public IReadOnlyCollection<RemoteVariableData> Variables { get; }

    /// <summary>
    /// Создаёт объект данных шаблона устройства.
    /// </summary>
    /// <param name="deviceData">Данные устройства ведомой подсистемы.</param>
    /// <param name="variables">Переменные устройства ведомой подсистемы.</param>
    public DeviceTemplateData(SlaveDeviceData deviceData, IReadOnlyCollection<RemoteVariableData> variables)
    {
        // Neither argument is checked for null, so callers must pass both.
        DeviceData = deviceData;
        Variables = variables;
    }
}
