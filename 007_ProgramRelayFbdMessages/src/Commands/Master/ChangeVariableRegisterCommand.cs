/*
 * Command for a register change on a slave-device variable, with the same
 * ModbusRequest-plus-two-Guids shape as the bit and function commands.
 */
using System;
using CommandProcessor;

namespace ProgramRelayFbd.Messages.Commands.Master
{
	public sealed class ChangeVariableRegisterCommand : Command
	{
		public ModbusRequest ModbusRequest { get; }
		public Guid VariableUniqueId { get; }
		public Guid DeviceUniqueId { get; }

		public ChangeVariableRegisterCommand(ModbusRequest relatedRequestParameters, Guid variableUniqueId, Guid deviceUniqueId)
		{
			ModbusRequest = relatedRequestParameters;
			VariableUniqueId = variableUniqueId;
			DeviceUniqueId = deviceUniqueId;
		}
	}
}
