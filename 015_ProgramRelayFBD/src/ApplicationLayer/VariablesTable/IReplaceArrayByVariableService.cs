/*
 * Declares ChangeType for an array variable Guid, taking the new VariableType and an
 * IArrayVariableTable page.
 */
using System;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ExternalInterfaces;

namespace ProgramRelayFBD.ApplicationLayer.VariablesTable
{
    
    public interface IReplaceArrayByVariableService
    {
        void ChangeType(Guid arrayVariableId, VariableType newVariableType, IArrayVariableTable variablesPage);
    }
}
