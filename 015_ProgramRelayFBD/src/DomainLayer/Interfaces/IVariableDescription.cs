/*
 * Implemented by element properties that hold the variable an element refers to;
 * DragDropVariableReferenceService sets it when a variable is dropped.
 */
using ProgramRelayFBD.Models;

namespace ProgramRelayFBD.DomainLayer.Interfaces
{
    internal interface IVariableDescription
    {
        #region Fields

        BaseVariableInfo VariableDescriptor { get; set; }

        #endregion
    }
}
