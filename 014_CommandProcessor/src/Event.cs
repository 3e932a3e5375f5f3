/*
 * Base type for every event published through the event aggregator.
 */
namespace CommandProcessor
{
	public abstract class Event
	{
		protected Event()
		{
		}
	}
}
