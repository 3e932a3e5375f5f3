/*
 * Event carrying a variable's new name and its Guid; unlike VariableTypeChangedEvent, it accepts
 * Guid.Empty and a null name.
 */
using System;
using CommandProcessor;

namespace ProgramRelayFbd.Messages.Events
{
	public class VariableNameChangedEvent : Event
	{
		public Guid VariableUniqueId { get; }
		public string Name { get; }

		public VariableNameChangedEvent(string name, Guid variableUniqueId)
		{
			Name = name;
			VariableUniqueId = variableUniqueId;
		}
	}
}
