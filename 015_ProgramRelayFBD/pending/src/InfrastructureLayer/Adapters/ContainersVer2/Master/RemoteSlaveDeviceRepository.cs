using System;
using System.Collections.Generic;
using System.Linq;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Master;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Master
{
    /// <summary>
    /// Keeps the remote slave devices among the project settings models.
    /// </summary>
    public sealed class RemoteSlaveDeviceRepository : IRemoteSlaveDeviceRepository
    {
        private readonly IProjectSettingsModelRepository _projectSettingsModelRepository;

        public RemoteSlaveDeviceRepository(IProjectSettingsModelRepository projectSettingsModelRepository)
        {
            _projectSettingsModelRepository = projectSettingsModelRepository;
        }

        /// <summary>
        /// Throws InvalidOperationException when the project has no device with this id.
        /// </summary>
        public RemoteSlaveDeviceModel GetByUniqueId(Guid deviceUniqueId)
        {
            return GetAll().First(item => item.UniqueId == deviceUniqueId);
        }

        public void Add(RemoteSlaveDeviceModel model)
        {
            _projectSettingsModelRepository.Add(model);
        }

        public void RemoveByDeviceUId(Guid deviceUniqueId)
        {
            _projectSettingsModelRepository.Remove(GetByUniqueId(deviceUniqueId));
        }

        public IEnumerable<RemoteSlaveDeviceModel> GetAll()
        {
            return _projectSettingsModelRepository.GetAll().OfType<RemoteSlaveDeviceModel>();
        }

        public IEnumerable<RemoteSlaveDeviceModel> GetByInterfaceName(string interfaceName)
        {
            return GetAll().Where(item => string.Equals(item.InterfaceName, interfaceName, StringComparison.Ordinal));
        }
    }
}
