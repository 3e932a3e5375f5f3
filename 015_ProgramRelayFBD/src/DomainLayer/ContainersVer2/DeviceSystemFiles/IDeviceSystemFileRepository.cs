/*
 * Looks up device system files by DEV value, either streaming them asynchronously or only counting
 * them.
 */
namespace ProgramRelayFBD.DomainLayer.ContainersVer2.DeviceSystemFiles;

public interface IDeviceSystemFileRepository
{
    IAsyncEnumerable<DeviceSystemFile> LoadByDevValue(string devValue, CancellationToken token = default);
    Task<int> CountByDevValue(string devValue);
}
