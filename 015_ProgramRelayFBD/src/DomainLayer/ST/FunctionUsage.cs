/*
 * Value object recording one occurrence of a function in text: which function, the line and the
 * position within that line where it starts, the matched text and its length. Two usages are equal
 * only when all five values match.
 */
using System;
using System.Collections.Generic;
using DomainTemplates;

namespace ProgramRelayFBD.DomainLayer.ST
{
    public sealed class FunctionUsage : ValueObject<FunctionUsage>
    {
        public FunctionUsage(Guid functionUId, int lineNumber, int linePosition, string text, int length)
        {
            // Zero is allowed for length, line and position and only negatives are rejected; Text
            // is neither checked nor compared against Length.
            if (length < 0)
                throw new ArgumentOutOfRangeException(nameof(length));

            if (lineNumber < 0)
                throw new ArgumentOutOfRangeException(nameof(lineNumber));

            if (linePosition < 0)
                throw new ArgumentOutOfRangeException(nameof(linePosition));

            FunctionUId = functionUId;
            LineNumber = lineNumber;
            LinePosition = linePosition;
            Text = text;
            Length = length;
        }

        public Guid FunctionUId { get; }

        public int LineNumber { get; }

        public int LinePosition { get; }

        public int Length { get; }

        public string Text { get; }

        protected override IEnumerable<object> GetEqualityAttributes()
        {
            yield return FunctionUId;
            yield return LineNumber;
            yield return LinePosition;
            yield return Text;
            yield return Length;
        }
    }
}
