/*
 * Handler contracts for any event, or for one event type.
 */
namespace CommandProcessor
{
	public interface IEventHandler
	{
		void Handle( Event @event );
	}

	public interface IEventHandler<in TEvent>
	{
		void Handle(TEvent @event);
	}
}
