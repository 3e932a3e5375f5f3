/*
 * Debug value of an array variable. It holds a flat byte buffer with the elements back to back,
 * the index ranges it covers, the element type and a fixed flag for each element. The base value
 * counts as fixed only when every element flag is set. GetValue splits the buffer into one slice
 * per element, and equality compares the ranges, element type, every byte, stack cell index and
 * the combined fixed flag.
 */
using Jalmenex.ProgrammableRelay;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ProgramRelayFBD.DomainLayer.OnlineDebugging
{
    public class ArrayDebugValue : DebugValue
    {
        private readonly VariableType _elementType;

        public bool[] FixedValues { get; }
        public IReadOnlyList<ArrayRange> ArrayRanges { get; }

        /// <summary>
        /// All over an empty flag array is true, so a value with no elements reports as fixed.
        /// </summary>
        public ArrayDebugValue(
            IReadOnlyList<ArrayRange> ranges,
            VariableType elementType,
            byte[] value,
            int stackCellIndex,
            bool[] fixedValues)
            : base(value, stackCellIndex, fixedValues.All(fixedValue => fixedValue))
        {
            ArrayRanges = ranges;
            _elementType = elementType;
            // Copied into a new array so that later changes to the caller's flags do not reach
            // this value.
            FixedValues = new bool[fixedValues.Length];
            for (int i = 0; i < fixedValues.Length; i++)
            {
                FixedValues[i] = fixedValues[i];
            }
        }

        /// <summary>
        /// Builds a zeroed value sized from the inclusive ranges, with every fixed flag false; a
        /// range 0..9 of Int gives 10 elements and 40 bytes.
        /// </summary>
        public static ArrayDebugValue AsEmpty(
            IReadOnlyList<ArrayRange> ranges,
            VariableType elementType)
        {
            var elementsCount = ranges.Sum(
                arrayRange => arrayRange.EndIndex - arrayRange.StartIndex + 1);

            return new ArrayDebugValue(
                ranges,
                elementType,
                new byte[elementsCount * GetBytesPerElement(elementType)],
                stackCellIndex: 0,
                fixedValues: new bool[elementsCount]);
        }

        public override IEnumerable<byte[]> GetValue()
        {
            // Chunk yields slices of the element size; a buffer whose length is not a multiple of
            // that size gives a shorter last slice.
            return Value.Chunk(GetBytesPerElement(_elementType));
        }

        private static int GetBytesPerElement(VariableType elementType)
        {
            // Bool and Byte take 1 byte, Word 2, and Dword, Int and Float 4; any other type
            // throws.
            return elementType switch
            {
                VariableType.Bool or VariableType.Byte => 1,
                VariableType.Word => 2,
                VariableType.Dword or
                VariableType.Int or
                VariableType.Float => 4,
                _ => throw new NotSupportedException(nameof(elementType)),
            };
        }

        protected override IEnumerable<object> GetEqualityAttributes()
        {
            // Only the combined Fixed flag enters equality; the per-element FixedValues do not.
            foreach (var arrayRange in ArrayRanges)
            {
                yield return arrayRange;
            }

            yield return _elementType;

            foreach (var arrayElem in Value)
            {
                yield return arrayElem;
            }

            yield return StackCellIndex;
            yield return Fixed;
        }
    }
}
