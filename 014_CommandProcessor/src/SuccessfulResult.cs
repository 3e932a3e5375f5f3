/*
 * Result for a successful command, with a shared instance to reuse.
 */
namespace CommandProcessor
{
	public class SuccessfulResult : CommandResult
	{
		public static CommandResult Instance { get; } = new SuccessfulResult();

		internal SuccessfulResult()
		{
		}
	}
}
