/*
 * A rule that runs against a device description and receives an event dispatcher it can publish
 * events through.
 */
using DomainTemplates;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.Interfaces;

public interface IChangeTargetPlatformRule
{
    void Run(DeviceDescription deviceDescription, DomainTemplates.IEventDispatcher eventDispatcher);
}
