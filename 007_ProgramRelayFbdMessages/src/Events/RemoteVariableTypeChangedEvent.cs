/*
 * Type-change event for a remote variable that adds the model Guid and the device Guid to the base
 * type and variable Guid.
 */
using System;

namespace ProgramRelayFbd.Messages.Events
{
	public sealed class RemoteVariableTypeChangedEvent : VariableTypeChangedEvent
	{
		public Guid VariableModelUniqueId { get; }
		public Guid DeviceUniqueId { get; }

		public RemoteVariableTypeChangedEvent(VariableType newType, Guid variableUniqueId, Guid variableModelUniqueId,
			Guid deviceUniqueId)
			: base(newType, variableUniqueId)
		{
			// The base constructor runs first and throws for an empty variableUniqueId, so that
			// check comes before these; after it, an empty model Guid or device Guid throws
			// ArgumentNullException.
			if (variableModelUniqueId == default)
				throw new ArgumentNullException(nameof(variableModelUniqueId));
			if (deviceUniqueId == default)
				throw new ArgumentNullException(nameof(deviceUniqueId));

			VariableModelUniqueId = variableModelUniqueId;
			DeviceUniqueId = deviceUniqueId;
		}
	}
}
