/*
 * Event reporting a set of RemoteNetworkVariableData for one device; the array is stored by
 * reference, not copied.
 */
using System;
using CommandProcessor;

namespace ProgramRelayFbd.Messages.Events
{
	public sealed class RemoteVariablesIntersectedEvent : Event
	{
		public RemoteNetworkVariableData[] Variables { get; }
		public Guid DeviceUniqueId { get; }

        public RemoteVariablesIntersectedEvent(RemoteNetworkVariableData[] variables, Guid deviceUniqueId)
		{
			Variables = variables;
			DeviceUniqueId = deviceUniqueId;
		}
	}
}
