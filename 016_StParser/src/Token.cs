namespace StParser;

/// <summary>
/// One lexeme of the source. Equality is by reference, so the parser can find a token in its list
/// by IndexOf; a rebuilt token with the same text is a different token.
/// </summary>
public class Token : ICodeElement
{
    public Token(int offset, int line, int column, string value, TokenType type)
    {
        Offset = offset;
        Line = line;
        Column = column;
        Value = value;
        Type = type;
    }

    public int Offset { get; }
    public int Line { get; }
    public int Column { get; }
    public string Value { get; }
    public TokenType Type { get; }

    /// <summary>
    /// The length of the value; comment values leave out their "//" or "(* *)" marks.
    /// </summary>
    public int Length => Value.Length;
}
