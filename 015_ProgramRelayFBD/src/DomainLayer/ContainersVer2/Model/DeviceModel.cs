using System;
using System.Collections.Generic;
using System.Linq;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Model
{
    /// <summary>
    /// Project settings of the main device: the changes made to its containers and the variables
    /// it exposes in slave mode. The main device sits in slot 0, so its container modificator is 0
    /// and its container names stay unchanged.
    /// </summary>
    [Serializable]
    public sealed class DeviceModel : IModelInfo, IDeviceInstance
    {
        private readonly Guid _uniqueId;
        private readonly List<IModelInfo> _containerDifferences = new List<IModelInfo>();
        private readonly List<SlaveModeVariableSnapshot> _variableSnapshots = new List<SlaveModeVariableSnapshot>();

        public DeviceModel()
        {
            _uniqueId = Guid.NewGuid();
        }

        public DeviceModel(DeviceModelSnapshot snapshot)
        {
            _uniqueId = snapshot.UniqueId;
            _variableSnapshots.AddRange(snapshot.VariableSnapshots);
            _containerDifferences.AddRange(snapshot.Differences);
        }

        public Guid UniqueId { get { return _uniqueId; } }

        public uint ContainerModificator { get { return 0u; } }

        public List<IModelInfo> ContainerDifferences { get { return _containerDifferences; } }

        public bool IsModified { get; set; }

        public IModelInfo ParentModelInfo { get { return null; } }

        /// <summary>
        /// The main device has no node of its own in the settings tree; its containers are shown
        /// by the device description.
        /// </summary>
        public INodeContainer CreateNodeContainer(IModuleHost host)
        {
            return null;
        }

        public IEnumerable<IParameter> GetDeviceParameters(IDeviceParameterFactory parameterFactory)
        {
            return Enumerable.Empty<IParameter>();
        }

        public IList<IModelInfo> GetModelChildren()
        {
            return new IModelInfo[0];
        }

        public DeviceModelSnapshot CreateSnapshot()
        {
            return new DeviceModelSnapshot(_uniqueId, _variableSnapshots, _containerDifferences);
        }
    }
}
