using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.Factories;

/// <summary>
/// Resolves the parameters factory for a device module. The factory depends on both the module and
/// the device description, so the same module may give different factories for different devices.
/// </summary>
public interface IDeviceModuleParametersResolver
{
    /// <summary>
    /// Разрешить создание фабрики в соответствии с текущим типом модуля устройства.
    /// Построенной фабрики будет соответствовать фабрика, способная высчитывать параметры
    /// для конкретного устройства.
    /// </summary>
    /// <param name="moduleInfo">Информация о модуле устройства.</param>
    /// <param name="deviceDescription">Описание устройства.</param>
    /// <returns>Необходимая фабрика для построения параметров.</returns>
    IDeviceModuleParametersFactory ResolveModuleParamertersFactory(IDeviceModuleModelInfo moduleInfo, DeviceDescription deviceDescription);
}
