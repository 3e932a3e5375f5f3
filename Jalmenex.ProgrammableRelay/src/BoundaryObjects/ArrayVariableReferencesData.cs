using System;
using System.Collections.Generic;
using System.Linq;

namespace Jalmenex.ProgrammableRelay.BoundaryObjects
{
    /// <summary>
    /// What links to an array variable: to the whole array and, by the id of each element, to its
    /// elements.
    /// </summary>
    public sealed class ArrayVariableReferencesData
    {
        public ArrayVariableReferencesData(ArrayType arrayType, IReadOnlyList<BaseReferenceToVariableDescriptor> arrayReferences,
            IReadOnlyDictionary<Guid, IReadOnlyList<BaseReferenceToVariableDescriptor>> elementReferences)
        {
            ArrayType = arrayType ?? throw new ArgumentNullException(nameof(arrayType));
            ArrayReferences = arrayReferences ?? throw new ArgumentNullException(nameof(arrayReferences));
            ElementReferences = elementReferences ?? throw new ArgumentNullException(nameof(elementReferences));
        }

        public ArrayType ArrayType { get; }

        public IReadOnlyList<BaseReferenceToVariableDescriptor> ArrayReferences { get; }

        public IReadOnlyDictionary<Guid, IReadOnlyList<BaseReferenceToVariableDescriptor>> ElementReferences { get; }

        /// <summary>
        /// The links to the array and to every element.
        /// </summary>
        public IEnumerable<BaseReferenceToVariableDescriptor> GetAllReferences()
        {
            return ArrayReferences.Concat(ElementReferences.Values.SelectMany(item => item));
        }
    }
}
