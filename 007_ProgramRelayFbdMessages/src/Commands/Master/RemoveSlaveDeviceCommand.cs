/*
 * Command naming, by Guid, the slave device to remove; the Guid is stored unchecked.
 */
using System;
using CommandProcessor;

namespace ProgramRelayFbd.Messages.Commands.Master
{
	public sealed class RemoveSlaveDeviceCommand : Command
	{
		public Guid DeviceUniqueId { get; }

		public RemoveSlaveDeviceCommand(Guid deviceUniqueId)
		{
			DeviceUniqueId = deviceUniqueId;
		}
	}
}
