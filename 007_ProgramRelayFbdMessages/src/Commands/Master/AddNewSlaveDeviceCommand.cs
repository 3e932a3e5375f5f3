/*
 * Command carrying the SlaveDeviceData of a device to add, stored as given with no checks.
 */
using CommandProcessor;

namespace ProgramRelayFbd.Messages.Commands.Master
{
	public sealed class AddNewSlaveDeviceCommand : Command
	{
		public SlaveDeviceData NewSlaveDevice { get; }

		public AddNewSlaveDeviceCommand(SlaveDeviceData newSlaveDevice)
		{
			NewSlaveDevice = newSlaveDevice;
		}
	}
}
