/*
 * Declares ChangeTypeToArray for a variable Guid and an IArrayVariableTable page.
 */
using System;

namespace ProgramRelayFBD.ApplicationLayer.VariablesTable
{
    public interface IReplaceVariableByArrayService
    {
        void ChangeTypeToArray(Guid variableId, IArrayVariableTable variablesPage);
    }
}
