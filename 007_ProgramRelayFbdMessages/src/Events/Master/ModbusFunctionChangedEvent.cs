/*
 * Event reporting a variable's new ModbusFunction with the variable and slave device Guids; unlike
 * ChangeVariableFunctionCommand, it carries only the function.
 */
using System;
using CommandProcessor;

namespace ProgramRelayFbd.Messages.Events.Master
{
	public sealed class ModbusFunctionChangedEvent : Event
	{
		public ModbusFunction Function { get; }
		public Guid VariableUniqueId { get; }
		public Guid DeviceUniqueId { get; }

		public ModbusFunctionChangedEvent(ModbusFunction function, Guid variableUniqueId, Guid deviceUniqueId)
		{
			Function = function;
			VariableUniqueId = variableUniqueId;
			DeviceUniqueId = deviceUniqueId;
		}
	}
}
