/*
 * Event carrying an owner form handle as a native-sized integer (nint), stored as given.
 */
using CommandProcessor;

namespace ProgramRelayFbd.Messages.Events.Simulator
{
    public class SimulationModeStartedEvent : Event
    {
        public nint OwnerFormHandle { get; }
        public SimulationModeStartedEvent(nint ownerFormHandle)
        {
            OwnerFormHandle = ownerFormHandle;
        }
    }
}
