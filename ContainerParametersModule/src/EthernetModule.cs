using System.ComponentModel.Composition;
using System.Drawing;
using ContainerParametersModule.ApplicationLayer;
using ContainerParametersModule.DomainLayer;
using ContainerParametersModule.Properties;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.BoundaryObjects;
using Jalmenex.ExternalInterfaces.Interfaces;

namespace ContainerParametersModule;

/// <summary>
/// The Ethernet settings of the device: the parameters of its containers that are IP addresses,
/// through the host of the parameters.
/// </summary>
[Export(typeof(IModule))]
[ExportMetadata("ModuleName", "EthernetView")]
[ExportMetadata("Company", "Jalmenex-Moscow")]
public class EthernetModule : IModule, IModelFactory
{
    private IModuleHost _host;

    [ImportingConstructor]
    public EthernetModule([Import(typeof(IParametersContainerModuleHost))] IParametersContainerModuleHost host) => _host = host;

    public IModelInfo CreateModel(DeviceInfo deviceInfo) =>
        new ContainerParametersModel(deviceInfo.DeviceInstanceUId, true, new ContainerParametersPresenterFactory());

    public void Initialize(IModuleHost host) => _host = host;

    public INodeContainer CreateNodeContainer(IModelInfo model) => model.CreateNodeContainer(_host);

    public string GetTypeName() => Resources.Ethernet;

    /// <summary>
    /// The module has no icon of its own.
    /// </summary>
    public Image GetIcon() => null;
}
