using System.ComponentModel.Composition;
using ContainerParametersModule.Properties;
using Jalmenex.ExternalInterfaces.Interfaces;

namespace ContainerParametersModule;

/// <summary>
/// The Ethernet settings of the device: the parameters of its containers that are IP addresses,
/// through the host of the parameters.
/// </summary>
[Export(typeof(IModule))]
[ExportMetadata("ModuleName", "EthernetView")]
[ExportMetadata("Company", "Jalmenex-Moscow")]
public class EthernetModule : ContainerParametersModule
{
    [ImportingConstructor]
    public EthernetModule([Import(typeof(IParametersContainerModuleHost))] IParametersContainerModuleHost host) : base(host)
    {
    }

    protected override bool IsEthernet => true;

    public override string GetTypeName() => Resources.Ethernet;
}
