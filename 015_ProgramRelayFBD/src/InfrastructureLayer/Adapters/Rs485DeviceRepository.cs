/*
 * Looks up RS-485 devices by unique id, serving them from a dictionary filled from the project
 * settings repository at construction. On a miss it asks the repository again and caches any
 * device found, so devices added after construction are found on first request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalmenex.ExternalInterfaces.Interfaces;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.DeviceInterfaces;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    public sealed class Rs485DeviceRepository : IRs485DeviceRepository
    {
        private readonly IProjectSettingsModelRepository _projectSettingsModelRepo;
        private readonly Dictionary<Guid, IRs485DeviceInfo> _devices;

        internal Rs485DeviceRepository(IProjectSettingsModelRepository projectSettingsModelRepo)
        {
            _projectSettingsModelRepo = projectSettingsModelRepo;
            // ToDictionary throws if two devices share a UniqueId.
            _devices = projectSettingsModelRepo.GetRs485Devices().ToDictionary(item => item.UniqueId, item => item);
        }

        public IRs485DeviceInfo? GetByUniqueId(Guid deviceUId)
        {
            if (_devices.TryGetValue(deviceUId, out var device))
            {
                return device;
            }

            // An id that is still unknown is not cached: the call returns null, and each later
            // lookup for that id queries the repository again.
            var newDevice = _projectSettingsModelRepo.GetRs485Devices().FirstOrDefault(item => item.UniqueId.Equals(deviceUId));
            if (newDevice != null)
            {
                _devices.Add(newDevice.UniqueId, newDevice);
            }
            return newDevice;
        }
    }
}
