using System.Collections.Generic;

namespace Jalmenex.ProgrammableRelay
{
    /// <summary>
    /// A project variable that is an array.
    /// </summary>
    public interface IArrayVariableInfo : IVariableDescriptor
    {
        ArrayType ArrayType { get; }

        /// <summary>
        /// The links that the elements of the array hold.
        /// </summary>
        IEnumerable<BaseReferenceToVariableDescriptor> GetElementsReferences();
    }
}
