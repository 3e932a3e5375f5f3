/*
 * Turns undo or redo on or off for a document's history. Each method first requires a non-null
 * document and a history service of type HistoryService. Otherwise it throws before any setting
 * changes.
 */
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.General.Interfaces;

namespace ProgramRelayFBD.ApplicationLayer.ST
{
    public sealed class ChangeAvailabilityOfHistoryService
    {
        public void ChangeUndoTo(bool enabled, IDocument document)
        {
            if (document == null)
            {
                throw new ArgumentNullException(nameof(document));
            }
            // The as cast gives null both when no service is returned and when a different
            // implementation is, so both cases reach the InvalidOperationException.
            var history = document.GetHistoryService() as HistoryService ?? throw new InvalidOperationException();

            if (enabled)
            {
                history.EnableUndo();
            }
            else
            {
                history.DisableUndo();
            }
        }

        public void ChangeRedoTo(bool enabled, IDocument document)
        {
            if (document == null)
            {
                throw new ArgumentNullException(nameof(document));
            }
            var history = document.GetHistoryService() as HistoryService ?? throw new InvalidOperationException();

            if (enabled)
            {
                history.EnableRedo();
            }
            else
            {
                history.DisableRedo();
            }
        }
    }
}
