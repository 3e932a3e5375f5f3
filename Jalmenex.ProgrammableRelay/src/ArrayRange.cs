using System;

namespace Jalmenex.ProgrammableRelay
{
    /// <summary>
    /// Bounds of one dimension of an array variable, both inclusive.
    /// </summary>
    [Serializable]
    public sealed class ArrayRange : IEquatable<ArrayRange>
    {
        public ArrayRange(int startIndex, int endIndex)
        {
            StartIndex = startIndex;
            EndIndex = endIndex;
        }

        public int StartIndex { get; }

        public int EndIndex { get; }

        /// <summary>
        /// Count of the indexes from start to end; an end below the start gives 0.
        /// </summary>
        public int GetLength()
        {
            int length = EndIndex - StartIndex + 1;
            return length > 0 ? length : 0;
        }

        public bool Equals(ArrayRange other)
        {
            return other != null && other.StartIndex == StartIndex && other.EndIndex == EndIndex;
        }

        public override bool Equals(object obj) => Equals(obj as ArrayRange);

        public override int GetHashCode() => (StartIndex * 397) ^ EndIndex;

        public override string ToString() => StartIndex + ".." + EndIndex;
    }
}
