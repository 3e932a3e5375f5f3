using System;
using System.Collections.Generic;
using Jalmenex.General.Interfaces;

namespace Jalmenex.ProgrammableRelay
{
    /// <summary>
    /// A project variable that is an element of an array variable.
    /// </summary>
    public interface IArrayElementVariableInfo : IVariableDescriptor
    {
        Guid ParentUniqueId { get; }

        /// <summary>
        /// Indexes of the element, one a dimension.
        /// </summary>
        IReadOnlyList<int> ElementIndexes { get; }

        /// <summary>
        /// Position of the element among all elements of the array.
        /// </summary>
        int ElementIndex { get; }

        IEnumerable<BaseReferenceToVariableDescriptor> GetParentReferences();

        /// <summary>
        /// The variable of the compiled program that stands for the whole array.
        /// </summary>
        BaseVariable GetParentRealVariable(ProgramCode program);
    }
}
