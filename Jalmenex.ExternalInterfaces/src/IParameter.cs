namespace Jalmenex.ExternalInterfaces
{
    /// <summary>
    /// A parameter that a model writes to the device.
    /// </summary>
    public interface IParameter
    {
        /// <summary>
        /// The value as text, as it is written to or was read from the device.
        /// </summary>
        string Value { get; set; }

        /// <summary>
        /// Why the parameter could not be read or written, or null.
        /// </summary>
        string Error { get; }
    }
}
