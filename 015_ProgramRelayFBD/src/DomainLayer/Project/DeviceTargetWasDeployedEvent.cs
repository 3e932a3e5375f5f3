/*
 * Domain event that carries the device target which was deployed.
 */
using DomainTemplates;

namespace ProgramRelayFBD.DomainLayer.Project
{
    public sealed class DeviceTargetWasDeployedEvent : DomainEvent
    {
        public IDeviceTarget Target { get; }

        public DeviceTargetWasDeployedEvent(IDeviceTarget target)
        {
            Target = target;
        }
    }
}
