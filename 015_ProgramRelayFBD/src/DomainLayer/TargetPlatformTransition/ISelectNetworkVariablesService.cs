/*
 * Selects the network variable infos that belong to the given Modbus devices.
 */
using System.Collections.Generic;
using Jalmenex.ExternalInterfaces.Interfaces;

namespace ProgramRelayFBD.DomainLayer.TargetPlatformTransition;

public interface ISelectNetworkVariablesService
{
    IEnumerable<INetworkVariableInfo> SelectByDevices(IEnumerable<IModbusDevice> devices);
}
