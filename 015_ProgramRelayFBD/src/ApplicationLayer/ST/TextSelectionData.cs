/*
 * Immutable value holding the start and end line and column of a text selection, stored exactly as
 * passed to the constructor.
 */
namespace ProgramRelayFBD.ApplicationLayer.ST
{
    public readonly struct TextSelectionData
    {
        public int StartLine { get; }
        public int StartColumn { get; }
        public int EndLine { get; }
        public int EndColumn { get; }

        public TextSelectionData(int startLine, int startColumn, int endLine, int endColumn)
        {
            StartLine = startLine;
            StartColumn = startColumn;
            EndLine = endLine;
            EndColumn = endColumn;
        }
    }
}
