using System;
using System.Collections.Generic;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;

namespace ContainerParametersModule.DomainLayer;

/// <summary>
/// The parameters of the containers of one device instance, or of them only its Ethernet
/// settings; their values live in the device, not in the project.
/// </summary>
public class ContainerParametersModel : IModelInfo
{
    private readonly INodeContainerFactory _nodeContainerFactory;

    public ContainerParametersModel(Guid deviceInstanceUId, bool isEthernet, INodeContainerFactory nodeContainerFactory)
    {
        DeviceInstanceUId = deviceInstanceUId;
        IsEthernet = isEthernet;
        _nodeContainerFactory = nodeContainerFactory;
    }

    public Guid DeviceInstanceUId { get; }

    /// <summary>
    /// Only the IP addresses of the device, which it takes when it restarts.
    /// </summary>
    public bool IsEthernet { get; }

    public bool IsModified { get; set; }

    public IModelInfo ParentModelInfo => null;

    public INodeContainer CreateNodeContainer(IModuleHost host) => _nodeContainerFactory.CreateNodeContainer(this, host);

    public IList<IModelInfo> GetModelChildren() => new List<IModelInfo>();

    /// <summary>
    /// The module reads and writes its parameters itself.
    /// </summary>
    public IEnumerable<IParameter> GetDeviceParameters(IDeviceParameterFactory parameterFactory) => Array.Empty<IParameter>();
}
