/*
 * Contract for publishing events and registering handlers, each registration returned as a
 * disposable.
 */
using System;

namespace CommandProcessor
{
	public interface IEventAggregator
	{
		void Publish( Event @event );

		IDisposable RegisterHandler(IEventHandler handler);
	}
}
