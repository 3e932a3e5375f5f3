using System;
using System.Runtime.Serialization;

namespace CommandProcessor
{
	/// <summary>
	/// Thrown when a command ends with an error result or its result is not of the expected type.
	/// </summary>
	[Serializable]
	public class ContractException : Exception
	{
		public ContractException( string message ) : base( message )
		{
		}

		/// <summary>
		/// Wraps the exception that stopped command handling; the message is taken from it.
		/// </summary>
		public ContractException( Exception innerException ) : base( innerException?.Message, innerException )
		{
		}

		/// <summary>
		/// Needed so the exception can be deserialized.
		/// </summary>
		protected ContractException( SerializationInfo info, StreamingContext context ) : base( info, context )
		{
		}
	}
}
