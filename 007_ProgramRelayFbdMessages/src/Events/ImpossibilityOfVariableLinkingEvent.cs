/*
 * Event reporting that a variable, given by Guid, could not be linked to a target object, also
 * given by Guid, together with a text message.
 */
using System;
using CommandProcessor;

namespace ProgramRelayFbd.Messages.Events
{
	public sealed class ImpossibilityOfVariableLinkingEvent : Event
	{
		public Guid TargetUniqueId { get; }
		public Guid VariableUniqueId { get; }
		public string Message { get; }

		public ImpossibilityOfVariableLinkingEvent(Guid targetUniqueId, Guid variableUniqueId, string message)
		{
			TargetUniqueId = targetUniqueId;
			VariableUniqueId = variableUniqueId;
			Message = message;
		}
	}
}
