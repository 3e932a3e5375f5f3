/*
 * Contract for anything that takes a command and returns a result.
 */
namespace CommandProcessor
{
	public interface ICommandProcessor
	{
		CommandResult Handle(Command command);
	}
}
