/*
 * Loads the device descriptions of the current brand's module targets on first request and returns
 * that same cached list on every later call.
 */
using Jalmenex.ProgrammableRelay;
using System.Collections.Generic;
using System.Linq;
using Jalmenex.ExternalInterfaces;

namespace ProgramRelayFBD.Proxies
{
internal sealed class ModuleDescriptionProxy
{
    private List<DeviceDescription> _moduleDescriptions;

    internal IEnumerable<DeviceDescription> GetModuleDescriptions()
    {
        // The list is built only once, so targets that appear after the first call are not picked
        // up.
        if (_moduleDescriptions == null)
        {
            // ToList runs the Select right away, so each target is disposed as soon as its
            // description has been loaded from it.
            _moduleDescriptions = Brand.Current.GetTargetsSource().GetModuleTargets().Select(item =>
            {
                using (item)
                {
                    return DeviceDescription.LoadDescription(item);
                }
            }).ToList();
        }

        return _moduleDescriptions;
    }
}
}
