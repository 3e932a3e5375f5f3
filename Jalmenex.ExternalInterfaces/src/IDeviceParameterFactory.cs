namespace Jalmenex.ExternalInterfaces
{
    /// <summary>
    /// Makes the device parameters of models.
    /// </summary>
    public interface IDeviceParameterFactory
    {
        /// <summary>
        /// The parameter with the given name and value type; the index picks one of the
        /// parameters that share a name.
        /// </summary>
        IParameter Create(string name, System.Type type, int index, string description = null);

        /// <summary>
        /// As Create with four arguments; a read-only parameter is only read from the device.
        /// </summary>
        IParameter Create(string name, System.Type type, int index, string description, bool readOnly);
    }
}
