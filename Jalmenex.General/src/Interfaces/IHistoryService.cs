namespace Jalmenex.General.Interfaces
{
    /// <summary>
    /// Undo and redo of the edits of a document.
    /// </summary>
    public interface IHistoryService
    {
        bool CanUndo();

        bool CanRedo();

        void Undo();

        void Redo();
    }
}
