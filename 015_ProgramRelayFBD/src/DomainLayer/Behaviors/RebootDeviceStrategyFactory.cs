/*
 * Builds a reboot strategy from the type name in a device description, or returns the default
 * strategy.
 */
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.Behaviors;

namespace ProgramRelayFBD.DomainLayer.Behaviors
{
    internal sealed class RebootDeviceStrategyFactory
    {
        internal IRebootDeviceStrategy Create(DeviceDescription deviceDescription)
        {
            var text = deviceDescription.RebootDeviceStrategy;
            if (string.IsNullOrEmpty(text))
                return new RebootDeviceStrategy();
            // Throws if the type cannot be found, has no public parameterless constructor, or does
            // not implement the interface.
            return (IRebootDeviceStrategy)Activator.CreateInstance(Type.GetType(text, true));
        }
    }
}
