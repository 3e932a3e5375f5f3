/*
 * Gathers the references that target the given Modbus devices or the device variables those
 * devices own. SelectReferencesFrom reads the device sequence once. It then appends the references
 * aimed at the variables to the references aimed at the devices themselves. The device part is
 * lazy and keeps the first matching reference per variable and device. The variable part is
 * computed immediately when SelectReferencesFrom is called and keeps every match.
 */
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.TargetPlatformTransition;

using System;
using System.Collections.Generic;
using System.Linq;

namespace ProgramRelayFBD.ApplicationLayer.TargetPlatformTransition;
public class SelectReferencesFromRemoteDevicesService : ISelectReferencesFromRemoteDevicesService
{
    private readonly IVariableManager _variableManager;
    public SelectReferencesFromRemoteDevicesService(IVariableManager variableManager)
    {
        _variableManager = variableManager ?? throw new ArgumentNullException(nameof(variableManager));
    }

    public IEnumerable<BaseReferenceToVariableDescriptor> SelectReferencesFrom(IEnumerable<IModbusDevice> devices)
    {
        // The list is materialized so both helpers read the same devices and the input is
        // enumerated only once.
        var devicesList = devices.ToList();
        return SelectReferencesFromDevices(devicesList)
            .Concat(SelectReferencesFromDeviceVariables(devicesList));
    }

    public IEnumerable<BaseReferenceToVariableDescriptor> SelectReferencesFromDeviceVariables(IEnumerable<IModbusDevice> devices)
    {
        // The device variables are collected up front so that each reference can be tested against
        // all of them.
        var deviceVariables = devices.SelectMany(device => device.GetDeviceVariables())
            .ToList();
        var result = new List<BaseReferenceToVariableDescriptor>();
        foreach (var variable in _variableManager.GetVariables(null))
            result.AddRange(variable.GetReferences().Where(reference => deviceVariables.Any(reference.EqualsTarget)));
        return result;
    }

    public IEnumerable<BaseReferenceToVariableDescriptor> SelectReferencesFromDevices(IEnumerable<IModbusDevice> devices)
    {
        return devices.SelectMany(model => _variableManager.GetVariables(null)
            .Select(variable => variable.GetReferences()
                .FirstOrDefault(referenceItem => referenceItem.EqualsTarget(model)))
            .Where(reference => reference is not null));
    }
}
