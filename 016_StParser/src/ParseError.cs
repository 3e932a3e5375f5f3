/*
 * Holds one parse diagnostic: a message plus the offset, line, column and length of the source
 * span it concerns, so the error can itself be treated as a code element.
 */
using StParser.Expressions;
using StParser.Statements;

namespace StParser;

public class ParseError : ICodeElement
{
    public int Line { get; }
    public int Column { get; }
    public int Length { get; }
    public int Offset { get; }
    public string Message { get; }

    public ParseError(ICodeElement codeElement, string message)
    {
        Line = codeElement.Line;
        Column = codeElement.Column;
        Length = codeElement.Length;
        Offset = codeElement.Offset;
        Message = message;
    }

    /// <summary>
    /// Argument order here is offset, line, column, length.
    /// </summary>
    public ParseError(int offset, int line, int column, int length, string message)
    {
        Line = line;
        Column = column;
        Length = length;
        Offset = offset;
        Message = message;
    }
}
