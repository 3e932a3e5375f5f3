/*
 * Holds a pending link from an object's field to an RS-485 interface, taken from a discovery
 * event. Execute fetches the interface by its identifier and sets the field through reflection. A
 * missing interface throws InvalidOperationException before anything is written.
 */
namespace ProgramRelayFBD.ApplicationLayer.ProjectSerialization;

using System.Reflection;
using DomainLayer;
using DomainLayer.DeviceInterfaces;
using Jalmenex.InterfaceRs485.Models;

public sealed class RestoreReferenceToInterfaceCommand
{
    private readonly Guid _interfaceModelInfoUId;
    private readonly object _target;
    private readonly RuntimeFieldHandle _fieldHandle;

    private RestoreReferenceToInterfaceCommand(Guid interfaceModelInfoUId, object target, RuntimeFieldHandle fieldHandle)
    {
        _interfaceModelInfoUId = interfaceModelInfoUId;
        _target = target;
        _fieldHandle = fieldHandle;
    }

    internal static RestoreReferenceToInterfaceCommand FromEvent(ReferenceToInterfaceDiscoveredEvent ev)
    {
        return new RestoreReferenceToInterfaceCommand(ev.InterfaceModelUId, ev.Target, ev.FieldHandle);
    }

    public void Execute(IRs485InterfaceRepository interfaceepo)
    {
        var interfaceDevice = interfaceepo.GetByUniqueId(_interfaceModelInfoUId)
                              ?? throw new InvalidOperationException();

        // The handle identifies the field and the target is the instance whose field receives the
        // interface.
        FieldInfo.GetFieldFromHandle(_fieldHandle).SetValue(_target, interfaceDevice);
    }
}
