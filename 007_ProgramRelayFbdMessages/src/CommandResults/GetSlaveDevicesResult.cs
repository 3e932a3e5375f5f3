/*
 * Returns the slave device list as a sealed command result; the array is stored by reference, not
 * copied.
 */
using CommandProcessor;

namespace ProgramRelayFbd.Messages.CommandResults
{
    public sealed class GetSlaveDevicesResult : CommandResult
    {
        public GetSlaveDevicesResult(SlaveDeviceData[] slaveDevices)
        {
            SlaveDevices = slaveDevices;
        }
        public SlaveDeviceData[] SlaveDevices { get; }
    }
}
