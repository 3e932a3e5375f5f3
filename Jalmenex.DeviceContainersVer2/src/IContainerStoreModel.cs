namespace Jalmenex.DeviceContainersVer2
{
    /// <summary>
    /// Container changes kept in the project, which are written into the container files when
    /// they are synchronised.
    /// </summary>
    public interface IContainerStoreModel : IContainerModel
    {
    }
}
