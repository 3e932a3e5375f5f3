namespace StParser;

/// <summary>
/// A span of source text: 0-based offset and length, 1-based line and column of its start.
/// </summary>
public interface ICodeElement
{
    int Offset { get; }
    int Length { get; }
    int Line { get; }
    int Column { get; }
}
