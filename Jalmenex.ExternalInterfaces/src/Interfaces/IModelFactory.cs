using Jalmenex.ExternalInterfaces.BoundaryObjects;

namespace Jalmenex.ExternalInterfaces.Interfaces
{
    /// <summary>
    /// Makes the models of a module and the tree nodes that show them.
    /// </summary>
    public interface IModelFactory
    {
        IModelInfo CreateModel(DeviceInfo deviceInfo);

        INodeContainer CreateNodeContainer(IModelInfo model);
    }
}
