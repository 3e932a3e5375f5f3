/*
 * One method makes a node container for a model and its host.
 */
using Jalmenex.ExternalInterfaces.Interfaces;

namespace Jalmenex.ExternalInterfaces
{
    public interface INodeContainerFactory
    {
        INodeContainer CreateNodeContainer(IModelInfo model, IModuleHost host);
    }
}
