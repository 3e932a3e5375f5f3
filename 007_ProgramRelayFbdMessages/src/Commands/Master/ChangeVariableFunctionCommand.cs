/*
 * Command for a function change on a slave-device variable, carrying a full ModbusRequest plus the
 * variable and device Guids; the class type names the change.
 */
using System;
using CommandProcessor;

namespace ProgramRelayFbd.Messages.Commands.Master
{
	public sealed class ChangeVariableFunctionCommand : Command
	{
		public ModbusRequest ModbusRequest { get; }
		public Guid VariableUniqueId { get; }
		public Guid DeviceUniqueId { get; }

		public ChangeVariableFunctionCommand(ModbusRequest relatedRequestParameters, Guid variableUniqueId, Guid deviceUniqueId)
		{
			ModbusRequest = relatedRequestParameters;
			VariableUniqueId = variableUniqueId;
			DeviceUniqueId = deviceUniqueId;
		}
	}
}
