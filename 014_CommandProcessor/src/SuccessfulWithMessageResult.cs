/*
 * Successful result that also carries a message for the caller.
 */
namespace CommandProcessor
{
	public sealed class SuccessfulWithMessageResult : SuccessfulResult
	{
		public SuccessfulWithMessageResult(string message)
		{
			Message = message;
		}

		public string Message { get; }
	}
}
