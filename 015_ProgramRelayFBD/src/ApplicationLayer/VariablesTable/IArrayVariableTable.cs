/*
 * Declares table operations keyed mostly by variable Guid. They refresh an array's element count
 * and type, insert at a row or find a variable's row index, remove a variable, add an array
 * variable at a row, and refresh the visible variables.
 */
using System;

namespace ProgramRelayFBD.ApplicationLayer.VariablesTable
{
    public interface IArrayVariableTable
    {
        void UpdateArrayElementsCount(Guid arrayVariableId);

        void UpdateArrayVariableElementsType(Guid arrayVariableId);

        void InsertVariableAtRow(BaseVariableInfo newVariableInfo, int rowIndex);
        
        int GetVariableRowIndex(Guid variableInfoId);

        void RemoveVariable(Guid variableInfoId);
        
        void AddArrayVariable(Guid arrayVariableId, int rowIndex);

        void UpdateVisibleVariables();
    }
}
