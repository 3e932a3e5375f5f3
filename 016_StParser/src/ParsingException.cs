/*
 * Exception raised during parsing that records where in the source the problem lies, as offset,
 * column, line and length. Constructors take the position directly or copy it from a token or
 * syntax node; the message-only constructor leaves all four at zero.
 */
using StParser.Properties;

namespace StParser;

public class ParsingException : Exception
{
    public int Offset { get; }
    public int Column { get; }
    public int Line { get; }
    public int Length { get; }

    public ParsingException(string message) 
        : base(message)
    {
    }

    /// <summary>
    /// No message is passed, so the base Exception supplies its default message.
    /// </summary>
    public ParsingException(int offset, int column, int line, int length) 
    {
        Offset = offset;
        Column = column;
        Line = line;
        Length = length;
    }
    /// <summary>
    /// Argument order here is offset, column, line, length.
    /// </summary>
    public ParsingException(int offset, int column, int line, int length, string message)
        : base(message)
    {
        Offset = offset;
        Column = column;
        Line = line;
        Length = length;
    }

    public ParsingException(int offset, int column, int line, int length, string message, Exception innerException)
        : base(message, innerException)
    {
        Offset = offset;
        Column = column;
        Line = line;
        Length = length;
    }

    /// <summary>
    /// The message is the unknown-token resource text followed by the token's value.
    /// </summary>
    public ParsingException(Token token) 
        : base($"{Resources.ProgramError_UnknownToken} {token.Value}")
    {
        Offset = token.Offset;
        Column = token.Column;
        Line = token.Line;
        Length = token.Length;
    }

    public ParsingException(Token token, string message) 
        : base(message)
    {
        Offset = token.Offset;
        Column = token.Column;
        Line = token.Line;
        Length = token.Length;
    }

    public ParsingException(ISyntaxNode node, string message) 
        : base(message)
    {
        Offset = node.Offset;
        Column = node.Column;
        Line = node.Line;
        Length = node.Length;
    }
}
