using System.Collections.Generic;
using System.Linq;
using StParser.Types;

namespace StParser.Statements
{
    /// <summary>
    /// "ARRAY[lo..hi, ...] OF type" used as a type; Type holds the element type's name.
    /// </summary>
    public class ArrayTypeStatement : TypeStatement
    {
        internal ArrayTypeStatement(int offset, int length, int line, int column, Token initial,
            TypeStatement elementType, IEnumerable<ArrayRange> ranges)
            : base(offset, length, line, column, initial, elementType.Type)
        {
            ElementType = elementType;
            Ranges = ranges.ToArray();
        }

        public TypeStatement ElementType { get; }
        public IReadOnlyList<ArrayRange> Ranges { get; }
    }
}
