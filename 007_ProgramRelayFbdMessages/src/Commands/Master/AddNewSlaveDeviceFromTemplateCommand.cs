/*
 * Command for adding a slave device together with its variables: the device description and a
 * read-only collection of RemoteNetworkVariableData, both kept by reference exactly as passed in.
 */
using System.Collections.Generic;

namespace ProgramRelayFbd.Messages.Commands.Master
{
    public class AddNewSlaveDeviceFromTemplateCommand : CommandProcessor.Command
    {
        public SlaveDeviceData NewSlaveDevice { get; }

        public IReadOnlyCollection<RemoteNetworkVariableData> Variables { get; }

        public AddNewSlaveDeviceFromTemplateCommand(SlaveDeviceData newSlaveDevice, IReadOnlyCollection<RemoteNetworkVariableData> variables)
        {
            NewSlaveDevice = newSlaveDevice;
            Variables = variables;
        }
    }
}
