namespace Jalmenex.ExternalInterfaces.Interfaces
{
    /// <summary>
    /// Parameter of a container that an input or output of the device is tied to.
    /// </summary>
    public interface IContainerInputOutputParameterDescription
    {
    }
}
