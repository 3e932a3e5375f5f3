using System;
using System.Runtime.Serialization;

namespace ProgramRelayFBD.DomainLayer
{
	/// <summary>
	/// A block inside a macro that the macro's property refers to was not found.
	/// </summary>
	[Serializable]
	public class ChildPropertyMacroException : Exception
	{
		public ChildPropertyMacroException()
		{
		}

		public ChildPropertyMacroException(string message)
			: base(message)
		{
		}

		public ChildPropertyMacroException(string message, Exception inner)
			: base(message, inner)
		{
		}

		protected ChildPropertyMacroException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}
