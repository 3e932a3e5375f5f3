/*
 * Describes an array-valued port type: its equality attributes are the element type followed by
 * each dimension length, and conversion to any other port type is always refused.
 */
using System;
using System.Collections.Generic;

using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD
{
    [Serializable]
    internal sealed class ArrayPortDataType : PortDataType
    {
        public ArrayType ArrayType { get; }

        /// <summary>
        /// The scalar type passed to the base is the invalid marker; the element type lives in
        /// ArrayType instead.
        /// </summary>
        public ArrayPortDataType(ArrayType arrayType) : base(VariableType.enumtypeInvalid)
        {
            ArrayType = arrayType;
        }

        public override object Clone()
        {
            return new ArrayPortDataType(ArrayType);
        }

        public override bool CanBeConvertedTo(PortDataType portDataType)
        {
            return false;
        }

        protected override IEnumerable<object> GetEqualityAttributes()
        {
            yield return ArrayType.ElementType;
            foreach (var dimension in ArrayType.Ranges)
            {
                yield return dimension.GetLength();
            }
        }
    }
}
