/*
 * Exception for a Modbus register outside an allowed range; it only forwards the standard
 * Exception constructors.
 */
using System;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Master
{
	[Serializable]
	public class ModbusRegisterOutOfRangeException : Exception
	{
		public ModbusRegisterOutOfRangeException()
		{
		}

		public ModbusRegisterOutOfRangeException(string message)
			: base(message)
		{

		}

		public ModbusRegisterOutOfRangeException(string message, Exception inner)
			: base(message, inner)
		{

		}


		/// <summary>
		/// Lets the [Serializable] exception be rebuilt from serialized data.
		/// </summary>
		protected ModbusRegisterOutOfRangeException(

			System.Runtime.Serialization.SerializationInfo info,
			System.Runtime.Serialization.StreamingContext context)
			: base(info, context)
		{

		}
	}
}
