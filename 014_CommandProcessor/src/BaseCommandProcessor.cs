namespace CommandProcessor
{
	/// <summary>
	/// A link in a chain of processors; a command not handled here goes to the next link, and the
	/// last link turns it into an error result.
	/// </summary>
	public abstract class BaseCommandProcessor : ICommandProcessor
	{
		/// <summary>
		/// The next command processor
		/// </summary>
		private readonly BaseCommandProcessor _next;

		/// <summary>
		/// Abstract command handling
		/// </summary>
		protected abstract CommandResult HandleCommand(Command command);

		/// <summary>
		/// Ctor
		/// </summary>
		protected BaseCommandProcessor( BaseCommandProcessor next = null )
		{
			_next = next;
		}

		/// <summary>
		/// Handles command
		/// </summary>
		public virtual CommandResult Handle( Command command )
		{
			// Derived classes signal "not mine" by throwing UnhandledCommandException; any other
			// exception ends the chain as an error result.
			try
			{
				return HandleCommand( command );
			}
			catch ( UnhandledCommandException unhandled )
			{
				//not processed by this instance, pass it on to the next one
				return ( _next == null ) ? new ErrorResult( unhandled ) : _next.Handle( command );
			}
			catch ( System.Exception ex )
			{
				//some other exception - return the error result
				return new ErrorResult( ex.GetBaseException() );
			}
		}
	}
}
