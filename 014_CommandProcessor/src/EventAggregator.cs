/*
 * Keeps a list of event handlers and delivers each published event to all of them by posting the
 * work to a synchronization context. Context and Logger can each be set only while still null. A
 * handler that throws ends delivery of that event to the handlers after it, and its base exception
 * goes to the logger if one is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CommandProcessor
{
	public sealed class EventAggregator : IEventAggregator
	{
		private readonly List<IEventHandler> _eventHandlers = new List<IEventHandler>();

		private IEventHandlingErrorLogger _logger;
		private System.Threading.SynchronizationContext _syncContext;

		public IEventHandlingErrorLogger Logger
		{
			get { return _logger; }
			set
			{
				if (_logger != null)
					throw new System.InvalidOperationException();
				_logger = value;
			}
		}

		public System.Threading.SynchronizationContext Context
		{
			get { return _syncContext; }
			set
			{
				if (_syncContext != null)
					throw new System.InvalidOperationException();
				_syncContext = value;
			}
		}

		public void Publish(Event @event)
		{
			_syncContext.Post(delegate
			{
				try
				{
					// Iterates a copy, so a handler may register or unregister handlers during
					// dispatch without breaking the loop.
					_eventHandlers.ToList().ForEach(item => item.Handle(@event));
				}
				catch (Exception ex)
				{
					_logger?.Write(ex.GetBaseException());
				}
			}, null);
		}

		public IDisposable RegisterHandler(IEventHandler handler)
		{
			// At most one handler per runtime type; a second instance of the same class is
			// rejected.
			if (_eventHandlers.Any(item => item.GetType() == handler.GetType()))
				throw new InvalidOperationException(Properties.Resources.EventHandlerAlreadyRegistered);
			_eventHandlers.Add(handler);
			return new EventRegistrationRemover(() => _eventHandlers.Remove(handler));
		}

		/// <summary>
		/// Removes every registered handler.
		/// </summary>
		public void RemoveAllHandlers()
		{
			_eventHandlers.Clear();
		}
	}
}
