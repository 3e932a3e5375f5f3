/*
 * Immutable message carrying a variable's new VariableType plus the variable and device Guids; all
 * three are assigned only in the constructor and are read-only afterwards.
 */
using CommandProcessor;

using System;

namespace MasterModbus.Messages.Events
{
	public sealed class VariableTypeChangedEvent : Event
	{
		public VariableType Type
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

		public VariableTypeChangedEvent(VariableType type, Guid variableUniqueId, Guid deviceUniqueId)
		{
			Type = type;
			VariableUniqueId = variableUniqueId;
			DeviceUniqueId = deviceUniqueId;
		}
	}
}
