/*
 * Name-change event for a remote variable that adds the variable model Guid and the device Guid to
 * the base name and variable Guid.
 */
using System;

namespace ProgramRelayFbd.Messages.Events
{
	public sealed class RemoteVariableNameChangedEvent : VariableNameChangedEvent
	{
		public Guid VariableModelUId { get; }
		public Guid DeviceUniqueId { get; }

        public RemoteVariableNameChangedEvent(string name, Guid variableInfoUId, Guid variableModelUId, Guid deviceUniqueId)
			: base(name, variableInfoUId)
		{
			// Runs after the base constructor, which stores the name and id without checks;
			// Guid.Empty for the model Guid, then for the device Guid, throws
			// ArgumentNullException.
			if (variableModelUId == default)
				throw new ArgumentNullException(nameof(variableModelUId));
			if (deviceUniqueId == default)
				throw new ArgumentNullException(nameof(deviceUniqueId));

			VariableModelUId = variableModelUId;
			DeviceUniqueId = deviceUniqueId;
		}
	}
}
