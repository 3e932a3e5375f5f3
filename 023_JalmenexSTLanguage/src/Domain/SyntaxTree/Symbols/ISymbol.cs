namespace Jalmenex.STLanguage.Domain.SyntaxTree.Symbols
{
    /// <summary>
    /// A place in a source file where a name is written.
    /// </summary>
    public interface ISymbol
    {
        string ParentSourceFileId { get; }
        int Line { get; }
        int Column { get; }
        int Length { get; }
    }
}
