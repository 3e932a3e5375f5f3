namespace Jalmenex.ExternalInterfaces.Interfaces
{
    /// <summary>
    /// Module that gives the inputs and outputs of the device their properties.
    /// </summary>
    public interface IInputOutputModule : IModule
    {
        /// <summary>
        /// Properties of the element made from the model.
        /// </summary>
        IDynamicElementProperties CreateElementProperties(object element, IModelInfo model);
    }
}
