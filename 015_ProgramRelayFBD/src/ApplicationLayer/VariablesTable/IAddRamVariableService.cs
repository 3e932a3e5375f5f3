/*
 * Contract for inserting new plain, array and array-element variables next to existing ones; the
 * first two return the descriptor they created.
 */
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.VariableDescriptors;

namespace ProgramRelayFBD.ApplicationLayer.VariablesTable;

public interface IAddRamVariableService
{
    BaseVariableInfo AddNewVariable(BaseVariableInfo arrayVariable, VariableType variableType);
    ArrayVariableInfo AddArrayVariable(BaseVariableInfo variable);
    void AddArrayElement(Guid arrayVariableId, IReadOnlyList<int> arrayElementIndexes);
}
