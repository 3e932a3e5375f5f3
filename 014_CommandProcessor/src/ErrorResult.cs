/*
 * Result carrying the exception that stopped a command from being handled.
 */
using System;

namespace CommandProcessor
{
	public class ErrorResult : CommandResult
	{
		public Exception Exception { get; }

		public ErrorResult(Exception exception)
		{
			Exception = exception;
		}
	}
}
