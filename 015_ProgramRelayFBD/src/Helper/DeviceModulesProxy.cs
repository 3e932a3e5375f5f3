using System.Collections.Generic;
using System.Linq;
using Jalmenex.DeviceModules;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.ProgrammableRelay.Series200;
using ProgramRelayFBD.Proxies;

namespace ProgramRelayFBD.Helper
{
    /// <summary>
    /// Модули расширения, которые берет семейство прибора: по модулю на каждый тип из описания
    /// семейства, с именем из описания модуля.
    /// </summary>
    public sealed class DeviceModulesProxy
    {
        private List<IModule> _modules;

        internal IEnumerable<IModule> GetDeviceModules(IDeviceModuleHost host)
        {
            // Modules are created once, on the first call, and initialized with the first host.
            return _modules ??= LoadDeviceModules(host).ToList();
        }

        private static IEnumerable<IModule> LoadDeviceModules(IDeviceModuleHost host)
        {
            if (host.GetDeviceDescription().DeviceFamily is not Series200System family)
                yield break;

            var descriptions = ModuleDescriptionAgent.Instance.GetModuleDescriptions().ToList();
            foreach (var module in family.DeviceModules)
            {
                var name = descriptions.FirstOrDefault(item => string.Equals(item.Dev, module.HardwareDev, System.StringComparison.OrdinalIgnoreCase))?.Name;
                var deviceModule = new DeviceModule(module.HardwareDev, name);
                deviceModule.Initialize(host);
                yield return deviceModule;
            }
        }
    }
}
