/*
 * Keeps the undo and redo history of a diagram document. Single commands go straight onto the undo
 * stack. Between StartTransaction and Commit, commands are collected into one group that is pushed
 * as a single entry, or dropped if Rollback was called. Undo pops an entry, reverses it and moves
 * it onto the redo stack, and Redo does the opposite; any new record or commit clears the redo
 * stack. While paused, nothing is recorded and undo and redo do nothing.
 */
using System;
using System.Windows.Forms;
using Nevron.Diagram;
using Nevron.Diagram.WinForm;

namespace ProgramRelayFBD.History
{
    public class HistoryManager : IDisposable
    {
        /// <summary>
        /// Both stacks drop their oldest entry once they exceed capacity, so only the latest
        /// entries can be undone.
        /// </summary>
        private StackLimit<ICommand> undoStack = new StackLimit<ICommand>(100);
        private StackLimit<ICommand> redoStack = new StackLimit<ICommand>(101);
        /// <summary>
        /// Open transaction; null when no StartTransaction is pending.
        /// </summary>
        private global::CommandAction.GroupAction group;
        private DrawingDocument document;
        private bool paused;
        /// <summary>
        /// Set to false only while Undo or Redo runs, so Recorded reports false while the history
        /// replays changes.
        /// </summary>
        private bool recorded;
        /// <summary>
        /// Set by Rollback; it makes Record ignore commands and makes Commit discard the group.
        /// </summary>
        private bool rollback;

        private bool disposed;

        public bool Paused
        {
            get { return paused; }
        }

        public StackLimit<ICommand> RedoStack
        {
            get { return redoStack; }
        }

        public StackLimit<ICommand> UndoStack
        {
            get { return undoStack; }
        }

        public bool Recorded
        {
            get { return recorded && !paused; }
        }

        public bool StartedGroup
        {
            get { return !(group == null); }
        }

        public HistoryManager()
            : this(null)
        {
        }

        public HistoryManager(DrawingDocument document)
        {
            this.document = document;
            this.recorded = true;
        }

        public void Reset()
        {
            undoStack.Clear();
            redoStack.Clear();
        }

        public void StartTransaction(string name)
        {
            // The document check comes before the pause check, so a manager without a document
            // throws even when paused.
            if (document == null)
            {
                throw new ArgumentNullException("Отсутствует ссылка на документ.");
            }

            if (paused) return;
            // The group is bound to the document's first view. A new call replaces any open group
            // along with the commands it has collected.
            group = new global::CommandAction.GroupAction(name, (document.Views[0]) as DrawingView);
        }

        public void Pause()
        {
            this.paused = true;
        }

        public void Resume()
        {
            this.paused = false;
        }       

        /// <summary>
        /// Запись действия
        /// </summary>
        /// <param name="command"></param>
        public void Record(ICommand command)
        {
           
            // Commands are ignored while paused, and after Rollback until Commit ends the
            // transaction.
            if (paused || rollback) return;

            // Если транзакция начата
            if (group != null)
            {
                // Inside a transaction, the redo stack is left alone until Commit.
                group.Commands.Add(command);
                return;
            }

            undoStack.Push(command);
            // A new action invalidates the redo history.
            redoStack.Clear();
        }

        public void Commit()
        {
            if (group != null)
            {
                // An empty or rolled-back group is not stored, but in both cases the transaction
                // ends and the rollback flag is cleared.
                if (!rollback && group.Commands.Count > 0)
                {
                    undoStack.Push(group);
                    redoStack.Clear();
                }

                group = null;
                rollback = false;
            }
        }

        public void Rollback()
        {
            // Outside a transaction, Rollback has no effect.
            if (StartedGroup) 
                rollback = true;
        }

        public bool CanUndo()
        {        
            return (undoStack.Count > 0);
        }

        public void Undo()
        {
            // The CanUndo check matters because Pop on an empty stack returns null instead of
            // throwing.
            if (!CanUndo() || paused) return;
            recorded = false;

            ICommand command = undoStack.Pop();
            try
            {  
                // An entry moves to the redo stack only if UnExecute returns true; on false or on
                // an exception it is removed from both stacks.
                if (command.UnExecute())
                    redoStack.Push(command);               
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);   
            }

            if (document != null)
            {
                // Views are refreshed whether or not the undo succeeded.
                document.SmartRefreshAllViews();
            }
            recorded = true;
        }

        public bool CanRedo()
        {
            return (redoStack.Count > 0);
        }

        public void Redo()
        {
            if (!CanRedo() || paused) return;
            recorded = false;

            ICommand command = redoStack.Pop();
            try
            {              
                // Mirror of Undo: Execute reapplies the entry, which then goes back onto the undo
                // stack only on success.
                if (command.Execute())
                {
                    undoStack.Push(command);
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
            

            if (document != null)
            {
                document.SmartRefreshAllViews();
            }
            recorded = true;
        }

        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.Reset();
            }
        }

        #region IDisposable Members

        public void Dispose()
        {
            // The flag makes only the first Dispose clear the stacks; later calls pass false and
            // do nothing.
            this.Dispose(!this.disposed);
            GC.SuppressFinalize(this);
            this.disposed = true;
        }

        #endregion       
    }
}
