using System.Collections.Generic;
using Jalmenex.ExternalInterfaces.Interfaces;

namespace Jalmenex.ExternalInterfaces
{
    /// <summary>
    /// Properties of an input or output element of the diagram that a module of inputs and
    /// outputs makes for it.
    /// </summary>
    public interface IDynamicElementProperties
    {
        string Comment { get; set; }

        /// <summary>
        /// Parameters that the element writes to the device, made with the given factory.
        /// </summary>
        IEnumerable<IParameter> GetDeviceParameters(IDeviceParameterFactory parameterFactory);

        IEnumerable<IParameterModel> GetParameterModels();

        /// <summary>
        /// Called when the element that owns the properties has been read from a project.
        /// </summary>
        void OnDeserialized(object element);
    }
}
