/*
 * Serializable exception with the usual four constructors, including the protected one that
 * rebuilds it from serialization info.
 */
using System;
using System.Runtime.Serialization;

namespace ProgramRelayFBD.DomainLayer
{
	[Serializable]
	public class VariableReferenceException : Exception
	{
		public VariableReferenceException()
		{
		}

		public VariableReferenceException(string message)
			: base(message)
		{
		}

		public VariableReferenceException(string message, Exception inner)
			: base(message, inner)
		{
		}

		protected VariableReferenceException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}
