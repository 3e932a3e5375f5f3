/*
 * Captures, from a discovery event, which field of which object should point to an RS-485 device.
 * Execute loads the device by identifier and writes it into the field through reflection. An
 * unknown device throws InvalidOperationException.
 */
namespace ProgramRelayFBD.ApplicationLayer.ProjectSerialization;

using System.Reflection;
using DomainLayer;
using DomainLayer.DeviceInterfaces;
using Jalmenex.InterfaceRs485.Models;

public sealed class RestoreReferenceToRs485DeviceCommand
{
    private readonly Guid _deviceModelInfoUId;
    private readonly object _target;
    private readonly RuntimeFieldHandle _fieldHandle;

    private RestoreReferenceToRs485DeviceCommand(Guid deviceModelInfoUId, object target, RuntimeFieldHandle fieldHandle)
    {
        _deviceModelInfoUId = deviceModelInfoUId;
        _target = target;
        _fieldHandle = fieldHandle;
    }

    internal static RestoreReferenceToRs485DeviceCommand FromEvent(ReferenceToRs485DeviceDiscoveredEvent ev)
    {
        return new RestoreReferenceToRs485DeviceCommand(ev.DeviceModelUId, ev.Target, ev.FieldHandle);
    }

    public void Execute(IRs485DeviceRepository deviceRepo)
    {
        var rs485Device = deviceRepo.GetByUniqueId(_deviceModelInfoUId)
                              ?? throw new InvalidOperationException();

        // Field lookup by handle and assignment to the stored target run only after the device is
        // found.
        FieldInfo.GetFieldFromHandle(_fieldHandle).SetValue(_target, rs485Device);
    }
}
