/*
 * Carries a device description and an event dispatcher for a target-platform rule change; both are
 * set once in the constructor and exposed read-only, and the class has no behaviour of its own.
 */
namespace ProgramRelayFBD.DomainLayer.Commands
{
    public class ChangeTargetPlatformRuleCommand
    {
        public DomainTemplates.IEventDispatcher EventDispatcher { get; }

        public Jalmenex.ProgrammableRelay.DeviceDescription DeviceDescription { get; }

        public ChangeTargetPlatformRuleCommand(Jalmenex.ProgrammableRelay.DeviceDescription deviceDescription, DomainTemplates.IEventDispatcher eventDispatcher)
        {
            this.DeviceDescription = deviceDescription;
            EventDispatcher = eventDispatcher;
        }
    }
}
