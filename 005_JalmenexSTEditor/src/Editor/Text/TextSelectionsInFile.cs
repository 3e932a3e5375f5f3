using ICSharpCode.AvalonEdit.Document;

namespace Jalmenex.STEditor.Editor.Text;

/// <summary>
/// Ranges of one source file's text, given by offset and length.
/// </summary>
public sealed class TextSelectionsInFile
{
    public TextSelectionsInFile(string sourceFile, IEnumerable<TextSegment> selections)
    {
        SourceFile = sourceFile;
        Selections = selections.ToArray();
    }

    public string SourceFile { get; }
    public IReadOnlyCollection<TextSegment> Selections { get; }
}
