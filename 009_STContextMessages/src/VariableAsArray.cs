/*
 * Array-typed variable: the base variable plus ArrayRange values copied into a new array. A null
 * sequence throws, and an empty one yields an empty array.
 */
using STContext.Messages;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace STContext.Messages
{
    public class VariableAsArray : Variable
    {
        public ArrayRange[] ArrayRanges { get; }

        public VariableAsArray(DataType type, string name, byte[] defaultValue, IEnumerable<ArrayRange> arrayRanges) : base(type, name, defaultValue)
        {
            this.ArrayRanges = arrayRanges.ToArray();
        }
    }
}
