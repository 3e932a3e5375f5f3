/*
 * Command naming a variable and a slave device, both by Guid, for removing that variable from that
 * device.
 */
using System;
using CommandProcessor;

namespace ProgramRelayFbd.Messages.Commands.Master
{
	public sealed class RemoveVariableFromSlaveDeviceCommand : Command
	{
		public Guid VariableUniqueId { get; }
		public Guid DeviceUniqueId { get; }

		public RemoveVariableFromSlaveDeviceCommand(Guid variableUniqueId, Guid deviceUniqueId)
		{
			VariableUniqueId = variableUniqueId;
			DeviceUniqueId = deviceUniqueId;
		}
	}
}
