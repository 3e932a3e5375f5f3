// Stands in for AvalonEdit's ICSharpCode.AvalonEdit.Document.DocumentLine: where a line lies in
// the text, without its line break.
namespace ICSharpCode.AvalonEdit.Document
{
    public sealed class DocumentLine
    {
        internal DocumentLine(int offset, int length)
        {
            Offset = offset;
            Length = length;
        }

        public int Offset { get; }
        public int Length { get; }
    }
}
