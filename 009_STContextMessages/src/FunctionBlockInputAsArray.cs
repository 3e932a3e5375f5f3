/*
 * Array-typed function block input: the base input plus a sequence of ArrayRange values. The
 * ranges are copied into an array, so a null sequence throws and an empty sequence gives an empty
 * array.
 */
using STContext.Messages;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace STContext.Messages
{
    public class FunctionBlockInputAsArray : FunctionBlockInput
    {
        public ArrayRange[] ArrayRanges { get; }

        public FunctionBlockInputAsArray(DataType type, string name, int variableIndex, UnitPinMetaData metaData, IEnumerable<ArrayRange> arrayRanges)
            : base(type, name, variableIndex, metaData)
        {
            this.ArrayRanges = arrayRanges.ToArray();
        }
    }
}
