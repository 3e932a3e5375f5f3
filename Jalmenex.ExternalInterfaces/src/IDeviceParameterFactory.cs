namespace Jalmenex.ExternalInterfaces
{
    /// <summary>
    /// Makes the device parameters of models.
    /// </summary>
    public interface IDeviceParameterFactory
    {
    }
}
