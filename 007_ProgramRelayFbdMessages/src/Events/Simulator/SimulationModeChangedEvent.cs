/*
 * Event carrying the SimulationMode now in effect, stored as given.
 */
using CommandProcessor;

namespace ProgramRelayFbd.Messages.Events.Simulator
{
	public sealed class SimulationModeChangedEvent : Event
	{
		public SimulationMode Mode { get; }

		public SimulationModeChangedEvent(SimulationMode mode)
		{
			Mode = mode;
		}
	}
}
