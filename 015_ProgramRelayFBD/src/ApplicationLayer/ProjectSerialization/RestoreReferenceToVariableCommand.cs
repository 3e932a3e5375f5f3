/*
 * Defers binding an object's field to a variable descriptor until the variable manager can resolve
 * it. Three factories accept the discovery events of the RS-485, extension-module and LoRa models.
 * All three copy the same identifier, field handle, target and reference descriptor.
 */
namespace ProgramRelayFBD.ApplicationLayer.ProjectSerialization;

using System.Reflection;
using DomainLayer;
using Jalmenex.ProgrammableRelay;
using System;

public sealed class RestoreReferenceToVariableCommand
{
    private readonly Guid _variableUId;
    private readonly RuntimeFieldHandle _fieldHandle;
    private readonly object _target;
    /// <summary>
    /// Describes the referencing side; Execute registers it with the resolved variable descriptor.
    /// </summary>
    private readonly BaseReferenceToVariableDescriptor _referenceToVariable;

    private RestoreReferenceToVariableCommand(Guid variableUId, RuntimeFieldHandle fieldHandle, object target, BaseReferenceToVariableDescriptor referenceToVariable)
    {
        _variableUId = variableUId;
        _fieldHandle = fieldHandle;
        _target = target;
        _referenceToVariable = referenceToVariable;
    }

    internal static RestoreReferenceToVariableCommand FromRs485(Jalmenex.InterfaceRs485.Models.ReferenceToVariableDiscoveredEvent ev)
    {
        return new RestoreReferenceToVariableCommand(ev.VariableUId, ev.FieldHandle, ev.Target, ev.ReferenceToVariable);
    }

    internal static RestoreReferenceToVariableCommand FromExtensionModules(Jalmenex.DeviceModules.Models.ReferenceToVariableDiscoveredEvent ev)
    {
        return new RestoreReferenceToVariableCommand(ev.VariableUId, ev.FieldHandle, ev.Target, ev.ReferenceToVariable);
    }

    internal static RestoreReferenceToVariableCommand FromInterfaceLora(Jalmenex.InterfaceLora.Domain.ReferenceToVariableDiscoveredEvent ev)
    {
        return new RestoreReferenceToVariableCommand(ev.VariableUId, ev.FieldHandle, ev.Target, ev.ReferenceToVariable);
    }

    /// <summary>
    /// An unknown identifier throws InvalidOperationException before anything changes. Otherwise
    /// the field is set first, and then the variable descriptor records the reference, so the
    /// descriptor knows what points to it.
    /// </summary>
    public void Execute(IVariableManager variableManager)
    {
        var variableDescriptor =  variableManager.GetVariableDescriptor(_variableUId)
                                  ?? throw new InvalidOperationException();
        FieldInfo.GetFieldFromHandle(_fieldHandle).SetValue(_target, variableDescriptor);
        variableDescriptor.AddVariableReference(_referenceToVariable);
    }
}
