/*
 * Serializable exception type with a message and an optional inner exception.
 */
using System;

namespace ProgramRelayFBD
{
	[Serializable]
	public class ScpException : Exception
	{
		public ScpException(string message) : base(message)
		{
		}

		public ScpException(string message, Exception inner) : base(message, inner)
		{
		}
	}
}
