using System.Collections.Generic;
using Jalmenex.ExternalInterfaces.Interfaces;

namespace Jalmenex.ExternalInterfaces
{
    /// <summary>
    /// Model of one node of the device settings tree.
    /// </summary>
    public interface IModelInfo
    {
        /// <summary>
        /// Set when the model has changes that the project has not saved.
        /// </summary>
        bool IsModified { get; set; }

        IModelInfo ParentModelInfo { get; }

        INodeContainer CreateNodeContainer(IModuleHost host);

        /// <summary>
        /// Parameters that the model writes to the device, made with the given factory.
        /// </summary>
        IEnumerable<IParameter> GetDeviceParameters(IDeviceParameterFactory parameterFactory);

        IList<IModelInfo> GetModelChildren();
    }
}
