// Stands in for AvalonEdit's ICSharpCode.AvalonEdit.Document.TextLocation: a 1-based line and
// column in a document.
namespace ICSharpCode.AvalonEdit.Document
{
    public struct TextLocation
    {
        public TextLocation(int line, int column)
        {
            Line = line;
            Column = column;
        }

        public int Line { get; }
        public int Column { get; }
    }
}
