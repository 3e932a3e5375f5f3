/*
 * Keeps a deferred reference from a target object's field to a Modbus variable, built from a
 * discovery event. Execute resolves the variable from the repository and assigns it to the field
 * through reflection, throwing InvalidOperationException if the identifier is unknown.
 */
namespace ProgramRelayFBD.ApplicationLayer.ProjectSerialization;

using System.Reflection;
using DomainLayer;
using DomainLayer.DeviceInterfaces;
using DomainLayer.Events;
using ProgramRelayFBD.DomainLayer.Events;

public sealed class RestoreReferenceToModbusVariableCommand
{
    private readonly Guid _variableModelUId;
    private readonly RuntimeFieldHandle _fieldHandle;
    private readonly object _target;

    private RestoreReferenceToModbusVariableCommand(Guid variableModelUId, RuntimeFieldHandle fieldHandle, object target)
    {
        _variableModelUId = variableModelUId;
        _fieldHandle = fieldHandle;
        _target = target;
    }

    internal static RestoreReferenceToModbusVariableCommand FromEvent(ReferenceToModbusVariableDiscoveredEvent ev)
    {
        return new RestoreReferenceToModbusVariableCommand(ev.VariableModelUId, ev.FieldHandle, ev.Target);
    }

    public void Execute(IModbusVariableRepository rs485VariableRepo)
    {
        var variable =
            rs485VariableRepo.GetByUniqueId(_variableModelUId) ?? throw new InvalidOperationException();

        // The assignment happens only after a successful lookup, so a failed lookup never clears
        // the field.
        FieldInfo.GetFieldFromHandle(_fieldHandle).SetValue(_target, variable);
    }
}
