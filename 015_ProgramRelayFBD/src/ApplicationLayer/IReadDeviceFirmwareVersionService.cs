/*
 * Asynchronously reads the firmware version of a device, given the device and its name.
 */
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.FirmwareAggregate;
using System.Threading.Tasks;

namespace ProgramRelayFBD.ApplicationLayer
{
    public interface IReadDeviceFirmwareVersionService
    {
        Task<FirmwareVersion> ReadByDevice(IDevice device, string deviceName);
    }
}
