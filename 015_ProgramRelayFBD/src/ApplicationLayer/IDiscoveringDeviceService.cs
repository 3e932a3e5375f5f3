/*
 * Internal device discovery. Sync and cancellable async checks return whether a device was found,
 * and a switching service can be chosen for a device and its description.
 */
using System.Threading;
using System.Threading.Tasks;
using ProgramRelayFBD.DomainLayer.Helper;
using Jalmenex.ProgrammableRelay;


namespace ProgramRelayFBD.ApplicationLayer
{
    internal interface IDiscoveringDeviceService
    {
        bool DiscoverDevice(Device device);
        Task<bool> DiscoverDeviceAsync(Device device, CancellationToken cancellationToken);
        BaseSwitchToEachDeviceService DetectSwitchingDeviceService(Device device, DeviceDescription deviceDescription);
    }
}
