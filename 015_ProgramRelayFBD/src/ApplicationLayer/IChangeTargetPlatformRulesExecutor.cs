/*
 * Runs the rules for changing the target platform for a device description, using the given event
 * dispatcher.
 */
using System.Threading.Tasks;
using DomainTemplates;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.ApplicationLayer
{
    public interface IChangeTargetPlatformRulesExecutor
    {
        Task Execute(DeviceDescription deviceDescription, IEventDispatcher eventDispatcher);
    }
}
