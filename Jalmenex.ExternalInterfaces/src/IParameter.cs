namespace Jalmenex.ExternalInterfaces
{
    /// <summary>
    /// A parameter that a model writes to the device.
    /// </summary>
    public interface IParameter
    {
    }
}
