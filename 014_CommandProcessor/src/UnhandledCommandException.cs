/*
 * Exception a processor throws for a command it does not handle; BaseCommandProcessor catches it
 * and passes the command to the next processor.
 */
using System;
using System.Runtime.Serialization;

namespace CommandProcessor
{
	[Serializable]
	public class UnhandledCommandException : Exception
	{
		public UnhandledCommandException( Command command ) : base( string.Format( Properties.Resources.CommandNotSupported, command ) )
		{
		}

		public UnhandledCommandException( Command command, Exception innerException ) : base( string.Format( Properties.Resources.CommandNotSupported, command ), innerException )
		{
		}

		/// <summary>
		/// Lets the exception be rebuilt during deserialization.
		/// </summary>
		protected UnhandledCommandException( SerializationInfo info, StreamingContext context ) : base( info, context )
		{
		}
	}
}
