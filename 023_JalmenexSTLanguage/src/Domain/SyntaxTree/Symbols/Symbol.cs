using StParser;

namespace Jalmenex.STLanguage.Domain.SyntaxTree.Symbols
{
    /// <summary>
    /// The place of a name in a source file, taken from the parser node that holds it.
    /// </summary>
    public class Symbol : ISymbol
    {
        public Symbol(string parentSourceFileId, ICodeElement element)
        {
            ParentSourceFileId = parentSourceFileId;
            Line = element.Line;
            Column = element.Column;
            Length = element.Length;
        }

        public string ParentSourceFileId { get; }
        public int Line { get; }
        public int Column { get; }
        public int Length { get; }
    }
}
