using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using RealTimeClockModule.DomainLayer;

namespace RealTimeClockModule.ApplicationLayer;

/// <summary>
/// Builds the presenter of a clock model; the host given must be the clock host.
/// </summary>
public class DateTimeSettingsPresenterFactory : INodeContainerFactory
{
    private readonly IDateTimeSettingsViewFactory _viewFactory;

    public DateTimeSettingsPresenterFactory(IDateTimeSettingsViewFactory viewFactory) => _viewFactory = viewFactory;

    public INodeContainer CreateNodeContainer(IModelInfo model, IModuleHost host) =>
        new DateTimeSettingsPresenter((DateTimeSettingsModel)model, (IDateTimeContainerHost)host, _viewFactory);
}
