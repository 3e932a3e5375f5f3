using System;
using System.Collections.Generic;
using System.Linq;

namespace Jalmenex.ProgrammableRelay
{
    /// <summary>
    /// Type of an array variable: the type of its elements and the bounds of each dimension.
    /// </summary>
    [Serializable]
    public sealed class ArrayType : IEquatable<ArrayType>
    {
        /// <summary>
        /// Bounds that a new array gets.
        /// </summary>
        private const int DefaultStartIndex = 0;
        private const int DefaultEndIndex = 9;

        public ArrayType(VariableType elementType, IReadOnlyList<ArrayRange> ranges)
        {
            ElementType = elementType;
            Ranges = (ranges ?? throw new ArgumentNullException(nameof(ranges))).ToArray();
        }

        public VariableType ElementType { get; }

        public IReadOnlyList<ArrayRange> Ranges { get; }

        /// <summary>
        /// A one-dimensional array of integers with the default bounds.
        /// </summary>
        public static ArrayType AsDefault()
        {
            return new ArrayType(VariableType.Int, new[] { new ArrayRange(DefaultStartIndex, DefaultEndIndex) });
        }

        /// <summary>
        /// Count of the elements: the product of the lengths of the dimensions.
        /// </summary>
        public int GetLength()
        {
            return Ranges.Count == 0 ? 0 : Ranges.Aggregate(1, (length, range) => length * range.GetLength());
        }

        /// <summary>
        /// Every index of the array, the last dimension changing fastest, in the order of the
        /// elements in memory.
        /// </summary>
        public IEnumerable<IReadOnlyList<int>> GetAllIndexCombinations()
        {
            if (GetLength() == 0)
            {
                yield break;
            }

            var indexes = Ranges.Select(range => range.StartIndex).ToArray();
            while (true)
            {
                yield return indexes.ToArray();
                int dimension = indexes.Length - 1;
                while (dimension >= 0 && indexes[dimension] == Ranges[dimension].EndIndex)
                {
                    indexes[dimension] = Ranges[dimension].StartIndex;
                    dimension--;
                }

                if (dimension < 0)
                {
                    yield break;
                }

                indexes[dimension]++;
            }
        }

        /// <summary>
        /// Position of the element with the given indexes among all elements, counted from 0 in
        /// the order of GetAllIndexCombinations; -1 when an index is out of its bounds.
        /// </summary>
        public int GetRationedElementIndex(IReadOnlyList<int> indexes)
        {
            if (indexes == null || indexes.Count != Ranges.Count)
            {
                return -1;
            }

            int position = 0;
            for (int dimension = 0; dimension < Ranges.Count; dimension++)
            {
                var range = Ranges[dimension];
                if (indexes[dimension] < range.StartIndex || indexes[dimension] > range.EndIndex)
                {
                    return -1;
                }

                position = position * range.GetLength() + indexes[dimension] - range.StartIndex;
            }

            return position;
        }

        /// <summary>
        /// The bounds as the user writes them: [0..9] or [0..9, 1..3].
        /// </summary>
        public string GetRangesAsString()
        {
            return "[" + string.Join(", ", Ranges.Select(range => range.ToString())) + "]";
        }

        public bool Equals(ArrayType other)
        {
            return other != null && other.ElementType == ElementType && other.Ranges.SequenceEqual(Ranges);
        }

        public override bool Equals(object obj) => Equals(obj as ArrayType);

        public override int GetHashCode()
        {
            return Ranges.Aggregate((int)ElementType, (hash, range) => (hash * 397) ^ range.GetHashCode());
        }
    }
}
