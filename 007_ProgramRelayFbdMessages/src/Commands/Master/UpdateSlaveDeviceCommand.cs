/*
 * A command rather than a result: it carries one slave device's data for its handler to apply as
 * an update.
 */
using CommandProcessor;

namespace ProgramRelayFbd.Messages.Commands.Master
{
    public sealed class UpdateSlaveDeviceCommand : Command
    {
        public UpdateSlaveDeviceCommand(SlaveDeviceData slaveDevice)
        {
            SlaveDevice = slaveDevice;
        }

        public SlaveDeviceData SlaveDevice { get; }
    }
}
