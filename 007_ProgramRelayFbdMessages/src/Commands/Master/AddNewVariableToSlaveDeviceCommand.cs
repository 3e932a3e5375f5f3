/*
 * Command pairing one RemoteNetworkVariableData with the Guid of the slave device to add it to;
 * neither value is checked.
 */
using System;
using CommandProcessor;

namespace ProgramRelayFbd.Messages.Commands.Master
{
	public sealed class AddNewVariableToSlaveDeviceCommand : Command
	{
		public RemoteNetworkVariableData Variable { get; }
		public Guid DeviceUniqueId { get; }

		public AddNewVariableToSlaveDeviceCommand(RemoteNetworkVariableData variable, Guid deviceUniqueId)
		{
			Variable = variable;
			DeviceUniqueId = deviceUniqueId;
		}
	}
}
