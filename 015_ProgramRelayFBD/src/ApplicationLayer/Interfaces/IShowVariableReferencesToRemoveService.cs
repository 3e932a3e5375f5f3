/*
 * Displays a sequence of variable descriptor references, with the variable manager passed on each
 * call.
 */
using System.Collections.Generic;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.ApplicationLayer.Interfaces;

public interface IShowVariableReferencesToRemoveService
{
    void ShowVariableReferences(IEnumerable<BaseReferenceToVariableDescriptor> references, IVariableManager variableManager);
}
