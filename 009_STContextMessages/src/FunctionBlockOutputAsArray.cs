/*
 * Array-typed function block output: the base output plus ArrayRange values copied into a new
 * array. A null sequence throws, and an empty one yields an empty array.
 */
using STContext.Messages;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace STContext.Messages
{
    public class FunctionBlockOutputAsArray : FunctionBlockOutput
    {
        public ArrayRange[] ArrayRanges { get; }

        public FunctionBlockOutputAsArray(DataType type, string name, int variableIndex, IEnumerable<ArrayRange> arrayRanges)
            : base(type, name, variableIndex)
        {
            this.ArrayRanges = arrayRanges.ToArray();
        }
    }
}
