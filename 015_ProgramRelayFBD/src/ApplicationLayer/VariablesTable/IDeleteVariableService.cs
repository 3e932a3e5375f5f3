/*
 * Declares deleting a variable by Guid, given an IArrayVariableTable page.
 */
using System;

namespace ProgramRelayFBD.ApplicationLayer.VariablesTable
{
    public interface IDeleteVariableService
    {
        void DeleteVariable(Guid variableId, IArrayVariableTable variablesPage);
    }
}
