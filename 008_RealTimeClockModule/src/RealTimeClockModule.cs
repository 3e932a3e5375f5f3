/*
 * A composition-exported module that builds clock models. The importing constructor stores the
 * host, and Initialize replaces it. Each model gets a new presenter factory with a new view
 * factory. Node containers come from the model, which is given the current host.
 */
using System.ComponentModel.Composition;
using System.Drawing;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.BoundaryObjects;
using Jalmenex.ExternalInterfaces.Interfaces;
using RealTimeClockModule.ApplicationLayer;
using RealTimeClockModule.DomainLayer;
using RealTimeClockModule.PresentationLayer;
using RealTimeClockModule.Properties;

namespace RealTimeClockModule;

[Export(typeof(IModule))]
[ExportMetadata("ModuleName", "RealTimeClockView")]
[ExportMetadata("Company", "Jalmenex-Moscow")]
public class RealTimeClockModule : IModelFactory, IModule
{
    /// <summary>
    /// Holds whichever host came last, from the constructor or from Initialize. CreateNodeContainer
    /// passes that one on.
    /// </summary>
    private IModuleHost _host;

    [ImportingConstructor]
    public RealTimeClockModule(
        [Import(typeof(IDateTimeContainerHost))] IDateTimeContainerHost host
    ) => _host = host;

    public IModelInfo CreateModel(DeviceInfo deviceUniqueId) =>
        new DateTimeSettingsModel(new DateTimeSettingsPresenterFactory(new DateTimeSettingsViewFactory()));

    public void Initialize(IModuleHost host) => _host = host;

    public INodeContainer CreateNodeContainer(IModelInfo model) => model.CreateNodeContainer(_host);

    public string GetTypeName() => Resources.Clock;

    /// <summary>
    /// The module has no icon of its own.
    /// </summary>
    public Image GetIcon() => null;
}
