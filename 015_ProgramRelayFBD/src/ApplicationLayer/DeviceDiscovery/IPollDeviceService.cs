/*
 * Declares asynchronous start and stop of device polling, with an optional DeviceDescription
 * callback that defaults to null.
 */
using Jalmenex.ProgrammableRelay;
using System;
using System.Threading.Tasks;

namespace ProgramRelayFBD.ApplicationLayer.DeviceDiscovery;

public interface IPollDeviceService
{
    Task StartPollingDevices(Action<DeviceDescription> successCallback = null);
    Task StopPollingDevices();
}
