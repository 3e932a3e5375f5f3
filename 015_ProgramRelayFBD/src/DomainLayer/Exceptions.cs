/*
 * Serializable exception with the usual four constructors, including the protected one that
 * rebuilds it from serialization info.
 */
using System;
using System.Runtime.Serialization;

namespace ProgramRelayFBD.DomainLayer
{
	[Serializable]
	public class ObjectWasNotResolvedException : Exception
	{
		public ObjectWasNotResolvedException()
		{
		}

		public ObjectWasNotResolvedException(string message)
			: base(message)
		{
		}

		public ObjectWasNotResolvedException(string message, Exception inner)
			: base(message, inner)
		{
		}

		protected ObjectWasNotResolvedException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}
