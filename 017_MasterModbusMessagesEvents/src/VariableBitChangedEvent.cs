/*
 * Immutable message carrying a changed bit number for a variable, identified by variable and
 * device Guids set once in the constructor.
 */
using CommandProcessor;

using System;

namespace MasterModbus.Messages.Events
{
	public sealed class VariableBitChangedEvent : Event
	{
		public uint Bit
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

		public VariableBitChangedEvent(uint bit, Guid variableUniqueId, Guid deviceUniqueId)
		{
			Bit = bit;
			VariableUniqueId = variableUniqueId;
			DeviceUniqueId = deviceUniqueId;
		}
	}
}
