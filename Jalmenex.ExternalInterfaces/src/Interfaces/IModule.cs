using System.Drawing;
using Jalmenex.ExternalInterfaces.BoundaryObjects;

namespace Jalmenex.ExternalInterfaces.Interfaces
{
    /// <summary>
    /// A plug-in module that the host finds and composes.
    /// </summary>
    public interface IModule
    {
        void Initialize(IModuleHost host);

        /// <summary>
        /// The model of the module for the given device.
        /// </summary>
        IModelInfo CreateModel(DeviceInfo deviceInfo);

        /// <summary>
        /// The container that shows the model; a module that keeps its own model takes none.
        /// </summary>
        INodeContainer CreateNodeContainer(IModelInfo model = null);

        /// <summary>
        /// The name of the module as the host's menus show it.
        /// </summary>
        string GetTypeName();

        Image GetIcon();
    }
}
