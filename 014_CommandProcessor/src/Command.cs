/*
 * Base type for every command passed to a command processor.
 */
namespace CommandProcessor
{
	public abstract class Command
	{
		protected Command()
		{
		}
	}
}
