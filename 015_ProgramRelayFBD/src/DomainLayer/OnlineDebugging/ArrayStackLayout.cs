/*
 * Describes how array elements sit in the program stack: cells of StackCellSize bytes, each
 * holding ElementsPerStackCell elements of equal size. It turns element indices and counts into
 * cell indices, byte offsets and byte lengths, which the command services use to size payloads and
 * address elements. The constructor requires the cell size to divide evenly by the element count,
 * so elements fill each cell without gaps.
 */
using Jalmenex.ProgrammableRelay;
using System;

namespace ProgramRelayFBD.DomainLayer.OnlineDebugging
{
    public sealed class ArrayStackLayout
    {
        public int StackCellSize { get; }
        public int ElementsPerStackCell { get; }

        public int BytesPerElement
        {
            get
            {
                // The division is exact because the constructor requires it: a 4-byte cell holding
                // 4 elements gives 1 byte per element.
                return StackCellSize / ElementsPerStackCell;
            }
        }

        public ArrayStackLayout(
            int stackCellSize,
            int elementsPerStackCell)
        {
            if (stackCellSize <= 0)
            {
                throw new ArgumentOutOfRangeException(
                    nameof(stackCellSize));
            }

            // For example, a cell of 4 bytes with 3 elements per cell throws, since 4 % 3 != 0.
            if (elementsPerStackCell <= 0 ||
                stackCellSize % elementsPerStackCell != 0)
            {
                throw new ArgumentOutOfRangeException(
                    nameof(elementsPerStackCell));
            }

            StackCellSize = stackCellSize;
            ElementsPerStackCell = elementsPerStackCell;
        }

        public int GetStackCellIndex(int elementIndex)
        {
            return elementIndex / ElementsPerStackCell;
        }

        public int GetElementOffsetInCell(int elementIndex)
        {
            return elementIndex % ElementsPerStackCell;
        }

        /// <summary>
        /// Adds the cell start to the position inside the cell. With 4-byte cells of 4 elements,
        /// index 6 gives 1 * 4 + 2 * 1 = 6, and under the divisibility rule the result always
        /// equals elementIndex * BytesPerElement.
        /// </summary>
        public int GetByteOffset(int elementIndex)
        {
            if (elementIndex < 0)
            {
                throw new ArgumentOutOfRangeException(
                    nameof(elementIndex));
            }

            return
                GetStackCellIndex(elementIndex) * StackCellSize +
                GetElementOffsetInCell(elementIndex) * BytesPerElement;
        }

        /// <summary>
        /// Payload size for a count of elements, ignoring cell boundaries: 5 one-byte elements give
        /// 5.
        /// </summary>
        public int GetByteLengthForElements(int elementsCount)
        {
            if (elementsCount < 0)
            {
                throw new ArgumentOutOfRangeException(
                    nameof(elementsCount));
            }

            return elementsCount * BytesPerElement;
        }

        /// <summary>
        /// Measures from the start of the first element to the end of the last; zero or negative
        /// counts give 0. Start 2 and count 3 with one-byte elements give 4 - 2 + 1 = 3.
        /// </summary>
        public int GetByteLengthForRange(
            int startElementIndex,
            int elementsCount)
        {
            if (startElementIndex < 0)
            {
                throw new ArgumentOutOfRangeException(
                    nameof(startElementIndex));
            }

            if (elementsCount <= 0)
            {
                return 0;
            }

            var endElementIndex =
                startElementIndex + elementsCount - 1;

            return
                GetByteOffset(endElementIndex) -
                GetByteOffset(startElementIndex) +
                BytesPerElement;
        }

        /// <summary>
        /// Rounds up to whole cells: 5 elements at 4 per cell need 2.
        /// </summary>
        public int GetStackCellsCountForElements(
            int elementsCount)
        {
            return (int)Math.Ceiling(
                elementsCount /
                (double)ElementsPerStackCell);
        }

        /// <summary>
        /// Counts the cells a range touches, which can exceed the per-count figure: start 3 and
        /// count 2 at 4 per cell span cells 0 and 1, giving 2, while
        /// GetStackCellsCountForElements(2) gives 1.
        /// </summary>
        public int GetStackCellsCountForRange(
            int startElementIndex,
            int elementsCount)
        {
            if (elementsCount <= 0)
            {
                return 0;
            }

            var endElementIndex =
                startElementIndex + elementsCount - 1;

            return
                GetStackCellIndex(endElementIndex) -
                GetStackCellIndex(startElementIndex) + 1;
        }

        /// <summary>
        /// Bytes in whole cells: 5 one-byte elements at 4 per cell occupy 2 cells, which is 8
        /// bytes.
        /// </summary>
        public int GetRawByteLengthForElements(
            int elementsCount)
        {
            return
                GetStackCellsCountForElements(elementsCount) *
                StackCellSize;
        }
    }
}
