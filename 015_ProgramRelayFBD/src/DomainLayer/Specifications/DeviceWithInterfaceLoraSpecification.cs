/*
 * Specification satisfied when a Series200 device has at least one interface that is a
 * LoraInterfaceDescription. Devices of any other family fail at once, and other interface types
 * are ignored.
 */
using DomainTemplates;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.Series200;
using System.Linq;

namespace ProgramRelayFBD.DomainLayer.Specifications;

internal sealed class DeviceWithInterfaceLoraSpecification : ISpecification<DeviceDescription>
{
    public bool IsSatisfied(DeviceDescription device)
    {
        if (device.DeviceFamily is not Series200System system)
        {
            return false;
        }

        return system.DeviceInterfaces
               .OfType<LoraInterfaceDescription>().Any();
    }
}
