/*
 * Creates a debugging transport for a given device.
 */
using Jalmenex.OnlineDebugOpenHost;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters;

public interface IDebuggingTransportFactory
{
    IDebuggingTransport CreateByDevice(Device device);
}
