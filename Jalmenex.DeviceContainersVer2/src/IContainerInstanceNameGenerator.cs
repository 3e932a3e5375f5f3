namespace Jalmenex.DeviceContainersVer2
{
    public interface IContainerInstanceNameGenerator
    {
    }
}
