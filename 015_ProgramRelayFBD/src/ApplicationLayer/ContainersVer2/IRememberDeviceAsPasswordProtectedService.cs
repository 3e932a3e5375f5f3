/*
 * Pairs a synchronous check with an asynchronous remember step, both over a Device and a
 * DeviceDescription; the asynchronous step also takes an ICheckDevicePasswordService.
 */
using System.Threading.Tasks;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2;

public interface IRememberDeviceAsPasswordProtectedService
{
    bool IsKnownDeviceMayHavePassword(Device device, DeviceDescription connecteDeviceDescription);

    /// <summary>
    /// The argument order is the reverse of IsKnownDeviceMayHavePassword: the description comes
    /// first, then the device.
    /// </summary>
    Task<bool> Remember(DeviceDescription connecteDeviceDescription, Device device,
        ICheckDevicePasswordService checkDevicePassword);
}
