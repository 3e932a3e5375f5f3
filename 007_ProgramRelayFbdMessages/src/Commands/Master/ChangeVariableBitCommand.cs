/*
 * Command for a bit change on a slave-device variable: a ModbusRequest (register, count, bit,
 * function, type) plus the variable and device Guids, all stored unchecked.
 */
using System;
using CommandProcessor;

namespace ProgramRelayFbd.Messages.Commands.Master
{
	public sealed class ChangeVariableBitCommand : Command
	{
		public ModbusRequest ModbusRequest { get; }
		public Guid VariableUniqueId { get; }
		public Guid DeviceUniqueId { get; }

		public ChangeVariableBitCommand(ModbusRequest relatedRequestParameters, Guid variableUniqueId, Guid deviceUniqueId)
		{
			ModbusRequest = relatedRequestParameters;
			VariableUniqueId = variableUniqueId;
			DeviceUniqueId = deviceUniqueId;
		}
	}
}
