/*
 * Two asynchronous waits; the one returning WaitForDeviceResult has ms default to 120000, which is
 * two minutes.
 */
using System.Threading.Tasks;

namespace ProgramRelayFBD.ApplicationLayer.DeviceDiscovery;

public interface IWaitForDeviceService
{
    Task<WaitForDeviceResult> WaitAfterReboot(int ms = 120000);
    Task WaitForReboot();
}
