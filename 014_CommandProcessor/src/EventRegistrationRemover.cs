/*
 * Disposable that runs the given action on the first Dispose call; later calls do nothing.
 */
using System;

namespace CommandProcessor
{
	public sealed class EventRegistrationRemover : IDisposable
	{
		private Action _callOnDispose;

		public EventRegistrationRemover(Action callOnDispose)
		{
			_callOnDispose = callOnDispose ?? throw new ArgumentNullException(nameof(callOnDispose));
		}

		public void Dispose()
		{
			if (_callOnDispose == null)
				return;
			_callOnDispose();
			_callOnDispose = null;
		}
	}
}
