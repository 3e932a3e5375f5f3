/*
 * Array-typed function input: the base input plus ArrayRange values copied into a new array. A
 * null sequence throws, and an empty one yields an empty array.
 */
using STContext.Messages;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace STContext.Messages
{
    public class InputAsArray : Input
    {
        public ArrayRange[] ArrayRanges { get; }

        public InputAsArray(DataType type, string name, UnitPinMetaData metaData, IEnumerable<ArrayRange> arrayRanges)
            : base(type, name, metaData)
        {
            this.ArrayRanges = arrayRanges.ToArray();
        }
    }
}
