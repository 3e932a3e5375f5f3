/*
 * Walks every remote slave device in the repository and drops each of its remote variable models
 * whose variable id matches the given one; devices with no match are left as they are.
 */
using System;
using System.Linq;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Master;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Master
{
    /// <summary>
    /// Removes a variable that left the project from the variables that the remote slave devices
    /// poll into it.
    /// </summary>
    internal sealed class RemoveVariableFromRemoteDevice
    {
        private readonly IRemoteSlaveDeviceRepository _remoteSlaveDeviceRepository;

        public RemoveVariableFromRemoteDevice(IRemoteSlaveDeviceRepository remoteSlaveDeviceRepository)
        {
            // A null repository fails here, at construction, rather than on the first Remove call.
            _remoteSlaveDeviceRepository = remoteSlaveDeviceRepository ?? throw new ArgumentNullException(nameof(remoteSlaveDeviceRepository));
        }

        public void Remove(Guid variableUniqueId)
        {
            // GetAll is copied to a list first, so the loop walks a fixed set of devices while
            // their variables change.
            foreach (var device in _remoteSlaveDeviceRepository.GetAll().ToList())
            {
                // Matches are copied with ToList before any removal, so RemoveVariableModel never
                // alters the sequence being enumerated; a device holding several models with the
                // same id loses all of them, and other model types stay.
                foreach (var variableModel in device.GetDeviceVariables().OfType<RemoteVariableModel>()
                             .Where(item => item.VariableId == variableUniqueId).ToList())
                {
                    device.RemoveVariableModel(variableModel);
                }
            }
        }
    }
}
