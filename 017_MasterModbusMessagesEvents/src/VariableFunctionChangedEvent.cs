/*
 * Immutable message reporting that a variable's Modbus function changed; the constructor sets the
 * function together with the variable and device Guids, which never change.
 */
using CommandProcessor;
using System;

namespace MasterModbus.Messages.Events
{
	public sealed class VariableFunctionChangedEvent : Event
	{
		public ModbusFunction Function
		{
			get;
		}

		public Guid VariableUniqueId
		{
			get;
		}

		public Guid DeviceUniqueId
		{
			get;
		}

		public VariableFunctionChangedEvent(ModbusFunction function, Guid variableUniqueId, Guid deviceUniqueId)
		{
			Function = function;
			VariableUniqueId = variableUniqueId;
			DeviceUniqueId = deviceUniqueId;
		}
	}
}
