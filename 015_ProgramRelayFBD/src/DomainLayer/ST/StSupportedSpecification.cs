/*
 * Singleton specification that a device description satisfies exactly when its StSupported flag is
 * true; the private constructor allows no other instances.
 */
using DomainTemplates;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.ST
{
    public sealed class StSupportedSpecification : ISpecification<DeviceDescription>
    {
        public static ISpecification<DeviceDescription> Instance { get; } = new StSupportedSpecification();

        private StSupportedSpecification()
        {
        }

        public bool IsSatisfied(DeviceDescription deviceDescription) => deviceDescription.StSupported;
    }
}
