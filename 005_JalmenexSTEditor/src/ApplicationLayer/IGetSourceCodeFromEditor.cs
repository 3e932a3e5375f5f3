namespace Jalmenex.STEditor.ApplicationLayer
{
    /// <summary>
    /// Reads the text an editor shows, which may differ from the stored source while it is edited.
    /// </summary>
    public interface IGetSourceCodeFromEditor
    {
        string GetTextByLineNumber(int lineNumber, string sourceFileId);
    }
}
