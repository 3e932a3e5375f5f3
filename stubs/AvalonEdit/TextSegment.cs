// Stands in for AvalonEdit's ICSharpCode.AvalonEdit.Document.TextSegment: a range of a document
// that a TextSegmentCollection keeps in place while the text changes.
namespace ICSharpCode.AvalonEdit.Document
{
    public class TextSegment
    {
        public int StartOffset { get; set; }
        public int Length { get; set; }

        public int EndOffset => StartOffset + Length;
    }
}
