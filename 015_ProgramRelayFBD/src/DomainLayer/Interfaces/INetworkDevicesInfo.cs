/*
 * Returns device options of whatever type T the caller asks for.
 */
using System.Collections.Generic;

namespace ProgramRelayFBD.DomainLayer.Interfaces;

public interface INetworkDevicesInfo
{
    IEnumerable<T> GetDeviceOptions<T>();
}
