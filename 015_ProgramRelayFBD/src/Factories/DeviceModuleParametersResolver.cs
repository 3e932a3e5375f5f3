using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.Helper;

namespace ProgramRelayFBD.Factories;

/// <summary>
/// Модуль устройства, модель которого сама строит свои параметры, отдаёт свою фабрику;
/// для остальных модулей используется пустая фабрика, и они пропускаются.
/// </summary>
public sealed class DeviceModuleParametersResolver : IDeviceModuleParametersResolver
{
    public IDeviceModuleParametersFactory ResolveModuleParamertersFactory(IDeviceModuleModelInfo moduleInfo, DeviceDescription deviceDescription)
    {
        return moduleInfo as IDeviceModuleParametersFactory ?? EmptyModuleParametersFactory.Instance;
    }
}
