/*
 * Starts and stops device discovery; an optional callback receives descriptions.
 */
using System;
using System.Threading.Tasks;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD
{
    public interface IScanDevice
    {
        Task EndDiscoveringDevices();
        Task BeginDiscoveringDevices(Action<DeviceDescription> successCallback = null);
    }
}
