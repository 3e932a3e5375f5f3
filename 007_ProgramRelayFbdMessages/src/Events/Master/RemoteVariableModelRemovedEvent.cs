/*
 * Event reporting the removal of a variable model; the argument variableModelUId is stored as
 * ModelUniqueId.
 */
using System;
using CommandProcessor;

namespace ProgramRelayFbd.Messages.Events.Master
{
	public sealed class RemoteVariableModelRemovedEvent : Event
	{
		public Guid ModelUniqueId { get; }

		public RemoteVariableModelRemovedEvent(Guid variableModelUId)
		{
			ModelUniqueId = variableModelUId;
		}
	}
}
