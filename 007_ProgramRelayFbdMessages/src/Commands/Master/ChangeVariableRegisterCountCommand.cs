/*
 * Command for a register count change on a slave-device variable; the relatedRequestParameters
 * argument becomes ModbusRequest, next to the variable and device Guids.
 */
using System;
using CommandProcessor;

namespace ProgramRelayFbd.Messages.Commands.Master
{
	public sealed class ChangeVariableRegisterCountCommand : Command
	{
		public ModbusRequest ModbusRequest { get; }
		public Guid VariableUniqueId { get; }
		public Guid DeviceUniqueId { get; }

		public ChangeVariableRegisterCountCommand(ModbusRequest relatedRequestParameters, Guid variableUniqueId, Guid deviceUniqueId)
		{
			ModbusRequest = relatedRequestParameters;
			VariableUniqueId = variableUniqueId;
			DeviceUniqueId = deviceUniqueId;
		}
	}
}
