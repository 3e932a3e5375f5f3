using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using ContainerParametersModule.DomainLayer;

namespace ContainerParametersModule.ApplicationLayer;

/// <summary>
/// Builds the presenter of a parameters model; the host given must be the parameters host.
/// </summary>
public class ContainerParametersPresenterFactory : INodeContainerFactory
{
    public INodeContainer CreateNodeContainer(IModelInfo model, IModuleHost host) =>
        new ContainerParametersPresenter((ContainerParametersModel)model, (IParametersContainerModuleHost)host);
}
