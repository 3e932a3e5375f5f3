/*
 * Immutable inclusive index range for an array dimension whose equality is based on its start and
 * end indices, with a length that is never negative.
 */
using System.Collections.Generic;
using DomainTemplates;

// ReSharper disable once IdentifierTypo

// ReSharper disable once CheckNamespace
namespace ProgramRelayFBD.DomainLayer.ST
{
    public class ArrayRange : ValueObject<ArrayRange>
    {
        public ArrayRange(int startIndex, int endIndex)
        {
            StartIndex = startIndex;
            EndIndex = endIndex;
        }

        public int StartIndex { get; }
        public int EndIndex { get; }

        internal int GetLength()
        {
            // Both ends are inclusive: 3..7 gives 5, while 5..2 gives -2, which is clamped to 0.
            var result = EndIndex - StartIndex + 1;
            return result > 0 ? result : 0;
        }

        protected override IEnumerable<object?> GetEqualityAttributes()
        {
            yield return StartIndex;
            yield return EndIndex;
        }
    }
}
