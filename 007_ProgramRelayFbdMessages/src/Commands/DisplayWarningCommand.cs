/*
 * Builds a warning command that carries a single exception through two factory methods, each
 * filling a different property and leaving the other null; the private setters mean only code in
 * this class can set either one.
 */
using System;
using CommandProcessor;

namespace ProgramRelayFbd.Messages.Commands
{
	public class DisplayWarningCommand : Command
	{
		public Exception Exception { get; private set; }
		public Exception UnhandledException { get; private set; }

		public static DisplayWarningCommand FromUnhandledException(Exception unhandledException)
		{
			return new DisplayWarningCommand
			{
				UnhandledException = unhandledException
			};
		}

		/// <summary>
		/// Null is rejected here with ArgumentNullException, while FromUnhandledException accepts
		/// null.
		/// </summary>
		public static DisplayWarningCommand FromException(Exception exception)
		{
			return new DisplayWarningCommand
			{
				Exception = exception ?? throw new ArgumentNullException(nameof(exception))
			};
		}
	}
}
