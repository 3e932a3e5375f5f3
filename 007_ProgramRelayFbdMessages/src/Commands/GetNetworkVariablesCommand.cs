using CommandProcessor;
using ProgramRelayFbd.Messages.Criteria;

namespace ProgramRelayFbd.Messages.Commands
{
	/// <summary>
	///     Команда запроса сетевых переменных.
	/// </summary>
	public class GetNetworkVariablesCommand : Command
	{
	}
}
