/*
 * Serializable holder of MappingParameterSnapshot objects, kept unique by entity id and removable
 * by the variable they belong to. Its IModelInfo implementation is minimal: it has no parent, no
 * children and no device parameters, and it cannot create a node container.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Model
{
    [Serializable]
    public sealed class MappingParameterStoreModel : IModelInfo
    {
        private List<MappingParameterSnapshot> _snapshots;

        internal MappingParameterStoreModel(IEnumerable<MappingParameterSnapshot> snapshots = null)
        {
            _snapshots = new List<MappingParameterSnapshot>(snapshots ?? Enumerable.Empty<MappingParameterSnapshot>());
        }

        internal void AddSnapshot(MappingParameterSnapshot snapshot)
        {
            // Adding replaces any snapshot with the same EntityUniqueId, so ids stay unique, and
            // the replacement moves to the end of the list.
            _ = _snapshots.RemoveAll(item => object.Equals(item.EntityUniqueId, snapshot.EntityUniqueId));
            _snapshots.Add(snapshot);
        }

        internal void RemoveSnapshotByVariable(Guid variableInfoUId)
        {
            _ = _snapshots.RemoveAll(item => object.Equals(item.VariableInfoUniqueId, variableInfoUId));
        }

        /// <summary>
        /// Returns the live list, so later adds and removes show through it.
        /// </summary>
        internal IEnumerable<MappingParameterSnapshot> GetSnapshots() => _snapshots;

        #region IModelInfo Implementation

        public bool IsModified { get; set; }

        public IModelInfo ParentModelInfo => null;

        /// <summary>
        /// Calling this always throws NotSupportedException.
        /// </summary>
        public INodeContainer CreateNodeContainer(IModuleHost host) => throw new NotSupportedException();

        public IList<IModelInfo> GetModelChildren() => new List<IModelInfo>();

        public IEnumerable<IParameter> GetDeviceParameters(IDeviceParameterFactory parameterFactory)
        {
            yield break;
        }

        #endregion
    }
}
