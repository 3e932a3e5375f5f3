using System.Drawing;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer;

/// <summary>
/// Дескриптор устройства или группы устройств, на котором или для которых может быть выполнено развертывание
/// </summary>
public interface IDeviceTarget
{
    /// <summary>
    /// Device name shown to the user for this target.
    /// </summary>
    public string DeviceName
    {
        get;
    }

    /// <summary>
    /// Targets that share a group name are returned together by the repository's group lookup.
    /// </summary>
    public string GroupName
    {
        get;
    }

    public Image Image
    {
        get;
    }

    /// <summary>
    /// Returns this target's DEV parameter value, the key the repository uses for lookup.
    /// </summary>
    public string GetDevParameterValue();

    /// <summary>
    /// Подготовка к развертыванию целевого устройства
    /// </summary>
    public void Deploy();

    /// <summary>
    /// Очистка ресурсов развертывания целевых устройств
    /// </summary>
    public void CleanupDeployment();

    /// <summary>
    /// Возвращает объект описания устройства
    /// </summary>
    DeviceDescription GetDeviceDescription();
}
