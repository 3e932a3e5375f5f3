// Stands in for AvalonEdit's ICSharpCode.AvalonEdit.Document.UndoStack: the changes of a
// document, each undone by replacing its inserted text with the removed one and redone by the
// reverse.
using System.Collections.Generic;

namespace ICSharpCode.AvalonEdit.Document
{
    public sealed class UndoStack
    {
        private readonly TextDocument _document;
        private readonly Stack<Change> _undo = new Stack<Change>();
        private readonly Stack<Change> _redo = new Stack<Change>();

        internal UndoStack(TextDocument document)
        {
            _document = document;
        }

        public bool CanUndo => _undo.Count > 0;

        /// <summary>
        /// Does nothing when there is no change to undo.
        /// </summary>
        public void Undo()
        {
            if (!CanUndo)
                return;

            var change = _undo.Pop();
            _document.ApplyChange(change.Offset, change.Inserted.Length, change.Removed);
            _redo.Push(change);
        }

        public bool CanRedo => _redo.Count > 0;

        /// <summary>
        /// Does nothing when there is no undone change; a redone change can be undone again.
        /// </summary>
        public void Redo()
        {
            if (!CanRedo)
                return;

            var change = _redo.Pop();
            _document.ApplyChange(change.Offset, change.Removed.Length, change.Inserted);
            _undo.Push(change);
        }

        public void ClearRedoStack()
        {
            _redo.Clear();
        }

        /// <summary>
        /// A new change makes the undone ones impossible to redo.
        /// </summary>
        internal void Push(int offset, string removed, string inserted)
        {
            _undo.Push(new Change(offset, removed, inserted));
            _redo.Clear();
        }

        private sealed class Change
        {
            public Change(int offset, string removed, string inserted)
            {
                Offset = offset;
                Removed = removed;
                Inserted = inserted;
            }

            public int Offset { get; }
            public string Removed { get; }
            public string Inserted { get; }
        }
    }
}
