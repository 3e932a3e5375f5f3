/*
 * Base result returned by processors, with helpers that turn error results or unexpected result
 * types into a ContractException.
 */
namespace CommandProcessor
{
	public abstract class CommandResult
	{
		public CommandResult ThrowIfCommandExecutedWithException()
		{
			var result = this as ErrorResult;

			if ( result != null )
			{
				throw new ContractException( result.Exception );
			}

			return this;
		}

		/// <summary>
		/// Casts to the expected result type, or throws ContractException naming both types.
		/// </summary>
		public TResult As<TResult>() where TResult : CommandResult
		{
			var result = this as TResult;

			if ( result == null )
			{
				throw new ContractException( string.Format( Properties.Resources.WrongCommandResult, typeof( TResult ), GetType() ) );
			}

			return result;
		}
	}
}
