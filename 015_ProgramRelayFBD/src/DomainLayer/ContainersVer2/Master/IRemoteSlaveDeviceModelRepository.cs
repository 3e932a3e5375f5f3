/*
 * Declares lookup, insertion and removal of RemoteSlaveDeviceModel entries keyed by a device Guid,
 * plus listing all entries or those for one interface name.
 */
using ProgramRelayFBD.DomainLayer.ContainersVer2.Master;
using System;
using System.Collections.Generic;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Master
{
    public interface IRemoteSlaveDeviceModelRepository
    {
        RemoteSlaveDeviceModel GetByUniqueId(Guid deviceUniqueId);

        void Add(RemoteSlaveDeviceModel model);

        void RemoveByDeviceUId(Guid deviceUniqueId);

        IEnumerable<RemoteSlaveDeviceModel> GetAll();

        IEnumerable<RemoteSlaveDeviceModel> GetByInterfaceName(string interfaceName);
    }
}
