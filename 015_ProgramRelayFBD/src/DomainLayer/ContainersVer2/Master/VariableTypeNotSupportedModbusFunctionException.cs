/*
 * Exception for a variable type that a chosen Modbus function cannot handle. The parameterless
 * constructor takes its message from the localized resource string, and the other constructors
 * forward to Exception.
 */
using System;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Master
{
	[Serializable]
	public class VariableTypeNotSupportedModbusFunctionException : Exception
	{
		public VariableTypeNotSupportedModbusFunctionException() : base(Resources.VariableTypeNotSupportModbusFunction)
		{
		}

		public VariableTypeNotSupportedModbusFunctionException(string message) : base(message)
		{
		}

		public VariableTypeNotSupportedModbusFunctionException(string message, Exception inner) : base(message, inner)
		{
		}

		/// <summary>
		/// Lets the [Serializable] exception be rebuilt from serialized data.
		/// </summary>
		protected VariableTypeNotSupportedModbusFunctionException(System.Runtime.Serialization.SerializationInfo
			info,
			System.Runtime.Serialization.StreamingContext context) : base(info, context)
		{
		}
	}
}
