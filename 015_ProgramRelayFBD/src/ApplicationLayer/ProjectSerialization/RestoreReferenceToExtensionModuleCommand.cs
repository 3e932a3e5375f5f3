/*
 * Records, from a discovery event, the object, its field and the identifier of an extension
 * module. Execute later looks up the module and writes it into that field through reflection. An
 * unknown identifier throws InvalidOperationException and leaves the field untouched.
 */
namespace ProgramRelayFBD.ApplicationLayer.ProjectSerialization;

using System.Reflection;
using DomainLayer;
using DomainLayer.Events;
using ProgramRelayFBD.DomainLayer.Events;

public sealed class RestoreReferenceToExtensionModuleCommand
{
    private readonly Guid _extensionModuleUId;
    private readonly object _target;
    private readonly RuntimeFieldHandle _fieldHandle;

    /// <summary>
    /// The constructor is private, so instances come only from FromEvent.
    /// </summary>
    private RestoreReferenceToExtensionModuleCommand(Guid extensionModuleUId, object target, RuntimeFieldHandle fieldHandle)
    {
        _extensionModuleUId = extensionModuleUId;
        _target = target;
        _fieldHandle = fieldHandle;
    }

    internal static RestoreReferenceToExtensionModuleCommand FromEvent(ReferenceToExtensionModuleDiscoveredEvent ev)
    {
        return new RestoreReferenceToExtensionModuleCommand(ev.ExtensionModuleUId, ev.Target, ev.FieldHandle);
    }

    public void Execute(IExtensionModuleRepository extensionModuleRepo)
    {
        var extensionModule = extensionModuleRepo.LoadByUniqueId(_extensionModuleUId)
                              ?? throw new InvalidOperationException();

        // Resolves the field from its runtime handle and assigns the module to the captured target
        // instance.
        FieldInfo.GetFieldFromHandle(_fieldHandle).SetValue(_target, extensionModule);
    }
}
