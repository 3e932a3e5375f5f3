/*
 * Collects the network variables that belong to the given Modbus devices. For each device it scans
 * every variable from the variable manager and keeps only network variables. A variable is kept
 * when its model's device has the same UniqueId as the device. Results come back grouped in device
 * order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalmenex.ExternalInterfaces.Interfaces;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.TargetPlatformTransition;

namespace ProgramRelayFBD.ApplicationLayer.TargetPlatformTransition;

public class SelectNetworkVariablesService : ISelectNetworkVariablesService
{
    private readonly IVariableManager _variableManager;

    public SelectNetworkVariablesService(IVariableManager variableManager)
    {
        _variableManager = variableManager ?? throw new ArgumentNullException(nameof(variableManager));
    }

    public IEnumerable<INetworkVariableInfo> SelectByDevices(IEnumerable<IModbusDevice> devices)
    {
        var selectedVariables = new List<INetworkVariableInfo>();
        foreach (var device in devices)
        {
            // The full variable list is read again for every device, and nothing is deduplicated,
            // so passing the same device twice returns its variables twice.
            foreach (var variable in _variableManager.GetVariables(null).OfType<INetworkVariableInfo>())
            {
                if (variable.VariableModel.DeviceModelInfo.UniqueId == device.UniqueId)
                    selectedVariables.Add(variable);
            }
        }
        // An empty device sequence gives an empty list.
        return selectedVariables;
    }
}
