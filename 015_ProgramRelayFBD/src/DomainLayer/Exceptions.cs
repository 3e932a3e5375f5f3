using System;
using System.Runtime.Serialization;

namespace ProgramRelayFBD.DomainLayer
{
	/// <summary>
	/// Exception with the standard four constructors, including the serialization one.
	/// </summary>
	[Serializable]
	public class ObjeсtWasNotResolvedException : Exception
	{
		public ObjeсtWasNotResolvedException()
		{
		}

		public ObjeсtWasNotResolvedException(string message)
			: base(message)
		{
		}

		public ObjeсtWasNotResolvedException(string message, Exception inner)
			: base(message, inner)
		{
		}

		/// <summary>
		/// Needed so the exception survives formatter-based serialization.
		/// </summary>
		protected ObjeсtWasNotResolvedException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}
