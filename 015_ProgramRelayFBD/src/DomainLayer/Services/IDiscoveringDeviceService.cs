/*
 * Discovers a device, synchronously or asynchronously with cancellation, and chooses the service
 * that switches to it from its description.
 */
using System.Threading;
using System.Threading.Tasks;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.Helper;

namespace ProgramRelayFBD.DomainLayer.Services
{
    internal interface IDiscoveringDeviceService
    {
        bool DiscoverDevice(Device device);

        /// <summary>
        /// The token lets a caller cancel discovery before it completes.
        /// </summary>
        Task<bool> DiscoverDeviceAsync(Device device, CancellationToken cancellationToken);

        BaseSwitchToEachDeviceService DetectSwitchingDeviceService(Device device, DeviceDescription deviceDescription);
    }
}
