/*
 * Event with no data; its type alone is the message.
 */
using CommandProcessor;

namespace ProgramRelayFbd.Messages.Events.Simulator
{
	public sealed class StepWasRunEvent : Event
	{
		public StepWasRunEvent()
		{
		}
	}
}
