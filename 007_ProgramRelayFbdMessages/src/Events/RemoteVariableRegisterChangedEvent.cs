/*
 * Event reporting both a variable's new register (uint) and its new register count (int) in one
 * message, together with the variable and slave device Guids; nothing is validated.
 */
using System;
using CommandProcessor;

namespace ProgramRelayFbd.Messages.Events
{
	public sealed class RemoteVariableRegisterChangedEvent : Event
	{
		public uint NewRegisterValue { get; }
		public int NewRegisterCountValue { get; }
		public Guid VariableUniqueId { get; }
		public Guid DeviceUniqueId { get; }

		public RemoteVariableRegisterChangedEvent(uint newRegisterValue, int newRegisterCountValue, Guid variableUniqueId,
			Guid deviceUniqueId)
		{
			NewRegisterValue = newRegisterValue;
			NewRegisterCountValue = newRegisterCountValue;
			VariableUniqueId = variableUniqueId;
			DeviceUniqueId = deviceUniqueId;
		}
	}
}
