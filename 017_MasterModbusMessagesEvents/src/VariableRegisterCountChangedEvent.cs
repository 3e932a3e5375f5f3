/*
 * Immutable message giving a variable's new register count, stored as passed, alongside the
 * variable and device Guids that identify it; none can change after construction.
 */
using CommandProcessor;

using System;

namespace MasterModbus.Messages.Events
{
	public sealed class VariableRegisterCountChangedEvent : Event
	{
		public int RegisterCount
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

		public VariableRegisterCountChangedEvent(int registerCount, Guid variableUniqueId, Guid deviceUniqueId)
		{
			RegisterCount = registerCount;
			VariableUniqueId = variableUniqueId;
			DeviceUniqueId = deviceUniqueId;
		}
	}
}
