/*
 * Records one place where a function block, identified by a Guid, appears in text: the line, the
 * position within that line, the length and the matched text.
 */
using System;
using System.Collections.Generic;
using DomainTemplates;

namespace ProgramRelayFBD.DomainLayer.ST;

public sealed class FunctionBlockUsage : ValueObject<FunctionBlockUsage>
{
    public Guid FunctionBlockUId { get; }
    public int LineNumber { get; }
    public int LinePosition { get; }
    public int Length { get; }
    public string Text { get; }

    /// <summary>
    /// The parameter list puts text before length, unlike the property order.
    /// </summary>
    public FunctionBlockUsage(Guid functionBlockUId, int lineNumber, int linePosition, string text, int length)
    {
        if (length < 0) throw new ArgumentOutOfRangeException(nameof(length));
        if (lineNumber < 0) throw new ArgumentOutOfRangeException(nameof(lineNumber));
        if (linePosition < 0) throw new ArgumentOutOfRangeException(nameof(linePosition));
        
        FunctionBlockUId = functionBlockUId;
        LineNumber = lineNumber;
        LinePosition = linePosition;
        Text = text;
        Length = length;
    }

    protected override IEnumerable<object> GetEqualityAttributes()
    {
        yield return FunctionBlockUId;
        yield return LineNumber;
        yield return LinePosition;
        yield return Text;
        yield return Length;
    }
}
