/*
 * Receives exceptions thrown by event handlers during publishing.
 */
using System;

namespace CommandProcessor
{
	public interface IEventHandlingErrorLogger
	{
		void Write(Exception ex);
	}
}
