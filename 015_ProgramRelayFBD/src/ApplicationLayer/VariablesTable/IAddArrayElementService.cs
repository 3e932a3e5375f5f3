/*
 * Declares one void call that takes an array variable Guid and a read-only list of integer
 * indexes.
 */
using System;
using System.Collections.Generic;

namespace ProgramRelayFBD.ApplicationLayer.VariablesTable
{
    public interface IAddArrayElementService
    {
        void AddArrayElement(Guid arrayVariableId, IReadOnlyList<int> arrayElementIndexes);
    }
}
