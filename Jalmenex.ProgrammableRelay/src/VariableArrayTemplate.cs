/*
 * Describes an array variable as one base template holding the array's name, element type, memory
 * and default value, plus a fixed list of per-element templates.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Jalmenex.ProgrammableRelay
{
    /// <summary>
    /// Template of an array variable: one template an element.
    /// </summary>
    [Serializable]
    public class VariableArrayTemplate : VariableTemplate
    {
        /// <summary>
        /// Leaves the array's name and default value null.
        /// </summary>
        public VariableArrayTemplate(IEnumerable<VariableTemplate> elements, VariableType elementType, StorageType storageType)
            : this(elements, null, elementType, storageType, null)
        {
        }

        public VariableArrayTemplate(IEnumerable<VariableTemplate> elements, string name, VariableType elementType,
            StorageType storageType, object defaultValue)
            : base(name, elementType, storageType, defaultValue)
        {
            // The sequence is copied into a new list once; a null sequence throws.
            Elements = elements.ToList();
        }

        public IReadOnlyList<VariableTemplate> Elements { get; }
    }
}
