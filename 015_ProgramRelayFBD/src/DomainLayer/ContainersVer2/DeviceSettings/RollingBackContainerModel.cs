/*
 * A value object that identifies a container by device instance id and container name, and that
 * implements IModelInfo only in name. IsModified always reads false and its setter throws,
 * ParentModelInfo is null, and the node-container, children and parameter methods all throw
 * NotSupportedException. Callers may therefore only read its two identifying values and compare
 * instances.
 */
using System;
using System.Collections.Generic;
using DomainTemplates;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.DeviceSettings
{
    public class RollingBackContainerModel : ValueObject<RollingBackContainerModel>, IModelInfo
    {
        public RollingBackContainerModel(Guid deviceInstanceUId, string containerName)
        {
            DeviceInstanceUId = deviceInstanceUId;
            ContainerName = containerName;
        }

        public Guid DeviceInstanceUId { get; }
        public string ContainerName { get; }
        public bool IsModified { get => false; set => throw new NotSupportedException(); }
        public IModelInfo ParentModelInfo => null;

        public INodeContainer CreateNodeContainer(IModuleHost host)
        {
            throw new NotSupportedException();
        }

        public IList<IModelInfo> GetModelChildren()
        {
            throw new NotSupportedException();
        }

        public IEnumerable<IParameter> GetDeviceParameters(IDeviceParameterFactory parameterFactory)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Feeds the ValueObject base the device instance id, then the container name, as the
        /// values it compares.
        /// </summary>
        protected override IEnumerable<object> GetEqualityAttributes()
        {
            yield return DeviceInstanceUId;
            yield return ContainerName;
        }
    }
}
