/*
 * Adds, removes and renames references between container parameters and variable descriptors.
 * Adding takes the parameter object, its type size and a device instance Guid. Removing and
 * renaming identify a reference by the descriptor Guid together with the parameter's integer id.
 */
using System;
using ProgramRelayFBD.DomainLayer.ContainersVer2;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2;

public interface IVariableReferenceFromContainerService
{
    /// <summary>
    /// The reading and writing variants share the same parameter list, so the direction is chosen
    /// only by which method is called.
    /// </summary>
    void AddReadingReferenceToVariable(Guid variableDescriptorUniqueId,
        ParameterThatLinkedWithVariable parameter,
        int parameterTypeSize, Guid deviceInstanceUId);

    void AddWritingReferenceToVariable(Guid variableDescriptorUniqueId, ParameterThatLinkedWithVariable parameter,
        int parameterTypeSize, Guid deviceInstanceUId);
    void RemoveVariableReference(Guid variableDescriptorUniqueId, int parameterUniqueId);
    void ChangeParameterName(string parameterName, Guid variableDescriptorUniqueId, int parameterUniqueId);
}
