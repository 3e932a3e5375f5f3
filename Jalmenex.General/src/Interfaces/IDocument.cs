using System;

namespace Jalmenex.General.Interfaces
{
    /// <summary>
    /// Document of the project that is open in an editor.
    /// </summary>
    public interface IDocument
    {
        Guid UniqueId { get; }

        string Title { get; }

        bool IsModified { get; set; }

        /// <summary>
        /// Text of the tooltip of the document's tab.
        /// </summary>
        string GetTooltipDocument();

        /// <summary>
        /// Undo and redo of the document's edits.
        /// </summary>
        IHistoryService GetHistoryService();
    }
}
