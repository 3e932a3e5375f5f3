using ICSharpCode.AvalonEdit.Document;

namespace Jalmenex.STEditor.Editor.Behaviors;

/// <summary>
/// The selection the editor shows, from its start to its end location.
/// </summary>
public sealed class SelectionPosition
{
    public SelectionPosition(TextLocation start, TextLocation end)
    {
        Start = start;
        End = end;
    }

    public TextLocation Start { get; }
    public TextLocation End { get; }
}
