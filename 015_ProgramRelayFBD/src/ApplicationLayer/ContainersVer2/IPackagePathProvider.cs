/*
 * Supplies folder paths for device, module and utility packages.
 */
namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2
{
    public interface IPackagePathProvider
    {
        string GetDevicePackagesPath();
        string GetModulePackagesPath();
        string GetUtilsPackagesPath();
    }
}
