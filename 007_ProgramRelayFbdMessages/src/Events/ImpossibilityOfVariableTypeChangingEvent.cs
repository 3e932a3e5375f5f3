/*
 * Event reporting a refused variable type change: the old and the requested VariableType, the
 * variable and device Guids, and a text message. All five values are stored without checks.
 */
using System;
using CommandProcessor;

namespace ProgramRelayFbd.Messages.Events
{
	public sealed class ImpossibilityOfVariableTypeChangingEvent : Event
	{
		public VariableType OldValue { get; }
		public VariableType NewValue { get; }
		public Guid VariableUniqueId { get; }
		public Guid DeviceUniqueId { get; }
		public string Message { get; }

		public ImpossibilityOfVariableTypeChangingEvent(VariableType oldValue, VariableType newValue,
			Guid variableUniqueId, Guid deviceUniqueId, string message)
		{
			OldValue = oldValue;
			NewValue = newValue;
			VariableUniqueId = variableUniqueId;
			DeviceUniqueId = deviceUniqueId;
			Message = message;
		}
	}
}
