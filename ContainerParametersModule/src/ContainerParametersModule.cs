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
/// The parameters of the device's containers. MEF exports it as an IModule; the host finds it by
/// the ModuleName metadata, which the device family names and the host also looks for by itself.
/// </summary>
[Export(typeof(IModule))]
[ExportMetadata("ModuleName", "ContainerParametersView")]
[ExportMetadata("Company", "Jalmenex-Moscow")]
public class ContainerParametersModule : IModule, IModelFactory
{
    private IModuleHost _host;

    [ImportingConstructor]
    public ContainerParametersModule([Import(typeof(IParametersContainerModuleHost))] IParametersContainerModuleHost host) => _host = host;

    public IModelInfo CreateModel(DeviceInfo deviceInfo) =>
        new ContainerParametersModel(deviceInfo.DeviceInstanceUId, IsEthernet, new ContainerParametersPresenterFactory());

    /// <summary>
    /// The models show only the Ethernet settings of the device.
    /// </summary>
    protected virtual bool IsEthernet => false;

    public void Initialize(IModuleHost host) => _host = host;

    public INodeContainer CreateNodeContainer(IModelInfo model) => model.CreateNodeContainer(_host);

    public virtual string GetTypeName() => Resources.Parameters;

    /// <summary>
    /// The module has no icon of its own.
    /// </summary>
    public Image GetIcon() => null;
}
