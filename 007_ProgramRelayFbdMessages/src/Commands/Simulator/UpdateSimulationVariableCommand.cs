/*
 * Command carrying a variable Guid and its new value as a string; unlike the Guid, NewValue has a
 * public setter and can be replaced after construction.
 */
using System;
using CommandProcessor;

namespace ProgramRelayFbd.Messages.Commands.Simulator
{
	public sealed class UpdateSimulationVariableCommand : Command
	{
		public Guid VariableUniqueId { get; }
		public string NewValue { get; set; }

		public UpdateSimulationVariableCommand(Guid variableUniqueId, string newValue)
		{
			VariableUniqueId = variableUniqueId;
			NewValue = newValue;
		}
	}
}
