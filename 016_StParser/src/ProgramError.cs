namespace StParser;

/// <summary>
/// An error found in a source file, placed at the element it concerns. The position is copied when
/// the error is built.
/// </summary>
public class ProgramError : ICodeElement
{
    public ProgramError(ICodeElement codeElement, string message, string sourceFileId)
    {
        Offset = codeElement.Offset;
        Length = codeElement.Length;
        Line = codeElement.Line;
        Column = codeElement.Column;
        Message = message;
        SourceFileId = sourceFileId;
    }

    public int Offset { get; }
    public int Length { get; }
    public int Line { get; }
    public int Column { get; }
    public string Message { get; }
    public string SourceFileId { get; }
}
