/*
 * Event reporting a new bit number (uint) for a variable, which is identified together with its
 * device by Guid.
 */
using System;
using CommandProcessor;

namespace ProgramRelayFbd.Messages.Events.Master
{
	public sealed class RemoteVariableBitChangedEvent : Event
	{
		public uint Bit { get; }
		public Guid VariableUniqueId { get; }
		public Guid DeviceUniqueId { get; }

		public RemoteVariableBitChangedEvent(uint bit, Guid variableUniqueId, Guid deviceUniqueId)
		{
			Bit = bit;
			VariableUniqueId = variableUniqueId;
			DeviceUniqueId = deviceUniqueId;
		}
	}
}
