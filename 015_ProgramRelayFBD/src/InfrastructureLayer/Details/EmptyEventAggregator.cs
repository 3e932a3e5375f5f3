/*
 * Null-object aggregator: events published to it are dropped, handlers are never called, and each
 * registration returns a disposable that does nothing.
 */
using System;
using CommandProcessor;

namespace ProgramRelayFBD.InfrastructureLayer.Details;

internal sealed class EmptyEventAggregator : IEventAggregator
{
	private sealed class DisposableObject : IDisposable
	{
		public void Dispose()
		{
		}
	}

	public void Publish(Event @event)
	{
	}

	public IDisposable RegisterHandler(IEventHandler handler)
	{
		return new DisposableObject();
	}

	public IDisposable RegisterHandler<TEvent>(IEventHandler<TEvent> handler) where TEvent : Event
	{
		return new DisposableObject();
	}
}
