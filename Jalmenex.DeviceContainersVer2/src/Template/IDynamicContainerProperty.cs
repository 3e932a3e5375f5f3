namespace Jalmenex.DeviceContainersVer2.Template
{
    /// <summary>
    /// Properties of a scheme element whose values are parameters of a container, edited with
    /// the parameters of the device.
    /// </summary>
    public interface IDynamicContainerProperty
    {
    }
}
