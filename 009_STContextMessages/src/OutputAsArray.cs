/*
 * Array-typed output: the base output plus ArrayRange values copied into a new array; a null
 * sequence throws.
 */
using System.Collections.Generic;
using System.Linq;

namespace STContext.Messages
{
    public class OutputAsArray : Output
    {
        public ArrayRange[] ArrayRanges { get; }

        public OutputAsArray(DataType type, string name, IEnumerable<ArrayRange> arrayRanges)
            : base(type, name)
        {
            this.ArrayRanges = arrayRanges.ToArray();
        }
    }
}
