using System;
using CommandProcessor;

namespace ProgramRelayFbd.Messages.Commands
{
	/// <summary>
	/// Команда запроса дескриптора глобальной переменной.
	/// </summary>
	public sealed class GetVariableDescriptorCommand : Command
	{
		/// <summary>
		/// Идентификатор глобальной переменной.
		/// </summary>
		public Guid VariableUniqueId { get; }

		/// <summary>
		/// Asks for the descriptor of one global variable by its id.
		/// </summary>
		public GetVariableDescriptorCommand(Guid variableUniqueId)
		{
			VariableUniqueId = variableUniqueId;
		}
	}
}
