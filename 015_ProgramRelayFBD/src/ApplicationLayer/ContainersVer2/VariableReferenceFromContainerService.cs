/*
 * Keeps the references from container parameters on variable descriptors held by the variable
 * manager. Adding a reading or a writing reference runs the same path and differs only in the
 * ReferenceAction stored, Input or Output. Removing and renaming first find the reference by the
 * parameter's unique id through FindVariableReferenceService; a reference that is not found is
 * left alone. An unknown variable id throws InvalidOperationException on every path.
 */
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.References;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Services;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2;

/// <summary>
/// Ссылки параметров контейнеров на переменные проекта: параметр, который читает переменную,
/// ссылается на нее как вход, параметр, который пишет, - как выход.
/// </summary>
internal sealed class VariableReferenceFromContainerService : IVariableReferenceFromContainerService
{
    /// <summary>
    /// Neither generator is used by this class itself; both are handed to each new
    /// VariableReferenceFromContainer it builds.
    /// </summary>
    private readonly IGenerateContainerNameService _containerNameGenerator;
    private readonly IGenerateContainerParameterPathService _containerParameterPathGenerator;
    private readonly IVariableManager _variableManager;
    private readonly FindVariableReferenceService _findVariableReferenceService;

    public VariableReferenceFromContainerService(IGenerateContainerNameService containerNameGenerator,
        IGenerateContainerParameterPathService containerParameterPathGenerator, IVariableManager variableManager,
        FindVariableReferenceService findVariableReferenceService)
    {
        _containerNameGenerator = containerNameGenerator;
        _containerParameterPathGenerator = containerParameterPathGenerator;
        _variableManager = variableManager;
        _findVariableReferenceService = findVariableReferenceService;
    }

    /// <summary>
    /// A parameter that reads the variable is stored as an Input reference.
    /// </summary>
    public void AddReadingReferenceToVariable(Guid variableDescriptorUniqueId, ParameterThatLinkedWithVariable parameter, int parameterTypeSize, Guid deviceInstanceUId)
    {
        AddReference(variableDescriptorUniqueId, parameter, parameterTypeSize, deviceInstanceUId, ReferenceAction.Input);
    }

    /// <summary>
    /// A parameter that writes the variable is stored as an Output reference.
    /// </summary>
    public void AddWritingReferenceToVariable(Guid variableDescriptorUniqueId, ParameterThatLinkedWithVariable parameter, int parameterTypeSize, Guid deviceInstanceUId)
    {
        AddReference(variableDescriptorUniqueId, parameter, parameterTypeSize, deviceInstanceUId, ReferenceAction.Output);
    }

    /// <summary>
    /// The variable must exist, and GetVariable throws when it does not; the reference itself may
    /// be missing, and then nothing is removed.
    /// </summary>
    public void RemoveVariableReference(Guid variableDescriptorUniqueId, int parameterUniqueId)
    {
        var variable = GetVariable(variableDescriptorUniqueId);
        var reference = _findVariableReferenceService.FindByParameterId(parameterUniqueId, variable);
        if (reference != null)
            variable.RemoveVariableReference(reference);
    }

    public void ChangeParameterName(string parameterName, Guid variableDescriptorUniqueId, int parameterUniqueId)
    {
        // The null-conditional call skips the rename when the variable has no reference from this
        // parameter id.
        _findVariableReferenceService.FindByParameterId(parameterUniqueId, GetVariable(variableDescriptorUniqueId))?.ChangeParameterName(parameterName);
    }

    private void AddReference(Guid variableDescriptorUniqueId, ParameterThatLinkedWithVariable parameter, int parameterTypeSize, Guid deviceInstanceUId, ReferenceAction action)
    {
        // The new reference gets the device instance id, the action, the parameter's type size and
        // both generators, then is added to the variable descriptor.
        GetVariable(variableDescriptorUniqueId).AddVariableReference(new VariableReferenceFromContainer(parameter, deviceInstanceUId, action,
            _containerNameGenerator, _containerParameterPathGenerator, parameterTypeSize));
    }

    private IVariableDescriptor GetVariable(Guid variableDescriptorUniqueId)
    {
        // An unknown id throws InvalidOperationException rather than returning null, so callers
        // never receive a missing descriptor.
        return _variableManager.GetVariableDescriptor(variableDescriptorUniqueId) ?? throw new InvalidOperationException();
    }
}
