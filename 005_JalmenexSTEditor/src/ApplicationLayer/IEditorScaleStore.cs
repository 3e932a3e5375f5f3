namespace Jalmenex.STEditor.ApplicationLayer
{
    /// <summary>
    /// Remembers the zoom of each source file's editor.
    /// </summary>
    public interface IEditorScaleStore
    {
        double GetScale(string sourceFileId);
        void SaveScale(string sourceFileId, double scale);
        void RemoveScale(string sourceFileId);
    }
}
