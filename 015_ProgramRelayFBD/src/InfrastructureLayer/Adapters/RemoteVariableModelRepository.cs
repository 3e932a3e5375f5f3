using System;
using System.Collections.Generic;
using System.Linq;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Master;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Master;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    /// <summary>
    /// Keeps the remote variables in the remote slave devices they belong to.
    /// </summary>
    public sealed class RemoteVariableModelRepository : IRemoteVariableModelRepository
    {
        private readonly RemoteSlaveDeviceRepository _deviceRepository;

        public RemoteVariableModelRepository(IProjectSettingsModelRepository projectSettingsModelRepository)
        {
            _deviceRepository = new RemoteSlaveDeviceRepository(projectSettingsModelRepository);
        }

        /// <summary>
        /// Throws InvalidOperationException when the device or the variable is missing.
        /// </summary>
        public RemoteVariableModel Load(Guid variableUniqueId, Guid deviceUniqueId)
        {
            return LoadAll(deviceUniqueId).First(item => item.UniqueId == variableUniqueId);
        }

        /// <summary>
        /// The device holds its variables: the callers add the model to it after storing it.
        /// </summary>
        public void Store(RemoteVariableModel model, Guid deviceUniqueId)
        {
        }

        public void RemoveByUniqueId(Guid variableUniqueId, Guid deviceUniqueId)
        {
            _deviceRepository.GetByUniqueId(deviceUniqueId).RemoveVariableModelByUniqueId(variableUniqueId);
        }

        public IEnumerable<RemoteVariableModel> LoadAll(Guid deviceUniqueId)
        {
            return _deviceRepository.GetByUniqueId(deviceUniqueId).GetDeviceVariables().OfType<RemoteVariableModel>();
        }

        /// <summary>
        /// Looks through every remote device; null when no device holds the variable.
        /// </summary>
        public RemoteVariableModel LoadByVariableModelUniqueIdOnly(Guid variableUniqueId)
        {
            return _deviceRepository.GetAll()
                .SelectMany(item => item.GetDeviceVariables().OfType<RemoteVariableModel>())
                .FirstOrDefault(item => item.UniqueId == variableUniqueId);
        }
    }
}
