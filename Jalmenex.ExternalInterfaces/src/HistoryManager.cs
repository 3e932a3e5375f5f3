using System;
using System.Collections.Generic;
using Jalmenex.ExternalInterfaces.History;
using Jalmenex.General.Interfaces;
using Nevron.Diagram;
using Nevron.Dom;

namespace Jalmenex.ExternalInterfaces
{
    /// <summary>
    /// Undo history of a diagram document, kept as a service of the document. Changes are
    /// recorded only while the service runs and no undo or redo is under way; the changes of a
    /// transaction become one step when it is committed. The nodes put into or taken out of the
    /// layers of the document and the node properties that its event sink reports changed are
    /// recorded as they go; a transaction that a tool leaves open becomes a step when the next
    /// one starts or when its changes are undone.
    /// </summary>
    public class HistoryManager : NService, IHistoryService
    {
        private const int UndoLimit = 100;

        private readonly LinkedList<IHistoryCommand> _undoStack = new LinkedList<IHistoryCommand>();
        private readonly LinkedList<IHistoryCommand> _redoStack = new LinkedList<IHistoryCommand>();
        private readonly NDocument _document;
        private GroupAction _group;
        private bool _replaying;
        private bool _rollback;

        public HistoryManager() : this(null)
        {
        }

        /// <summary>
        /// The views of the document are refreshed after each undo and redo; it may be null.
        /// </summary>
        public HistoryManager(NDocument document)
        {
            _document = document;
            if (document != null)
            {
                document.EventSinkService.NodeInserted += args => RecordLayerChange(args, false);
                document.EventSinkService.NodeRemoved += args => RecordLayerChange(args, true);
                document.EventSinkService.NodePropertyChanged += args =>
                    Record(() => new PropertyChangedAction(args.Node, new StateProperty(args.PropertyName, args.OldValue)));
            }
        }

        private void RecordLayerChange(NChildNodeEventArgs args, bool removed)
        {
            if (args.Node is NLayer layer)
                Record(() => removed ? new RemovedCommand(args.Child, layer) : new InsertedCommand(args.Child, layer));
        }

        /// <summary>
        /// Whether changes are recorded now: false while an undo or redo runs and while the
        /// service is paused or stopped.
        /// </summary>
        public bool Recorded => !_replaying && Status == ServiceStatus.Running;

        public bool StartedGroup => _group != null;

        /// <summary>
        /// Collects the changes recorded until Commit into the group, which then becomes one step.
        /// </summary>
        public void StartTransaction(GroupAction group)
        {
            if (!Recorded)
                return;

            Commit();
            _group = group ?? throw new ArgumentNullException(nameof(group));
            _rollback = false;
        }

        /// <summary>
        /// As StartTransaction, with the group made only when changes are recorded.
        /// </summary>
        public void StartTransaction(Func<GroupAction> createGroup)
        {
            if (Recorded)
                StartTransaction(createGroup());
        }

        public void Record(IHistoryCommand command)
        {
            if (!Recorded || _rollback)
                return;

            if (_group != null)
            {
                _group.Commands.Add(command);
                return;
            }

            Push(_undoStack, command);
            _redoStack.Clear();
        }

        /// <summary>
        /// As Record, with the command made only when changes are recorded.
        /// </summary>
        public void Record(Func<IHistoryCommand> createCommand)
        {
            if (Recorded && !_rollback)
                Record(createCommand());
        }

        /// <summary>
        /// Ends the transaction; its changes become one step unless it was rolled back or holds
        /// none.
        /// </summary>
        public void Commit()
        {
            if (_group == null)
                return;

            if (!_rollback && _group.Commands.Count > 0)
            {
                Push(_undoStack, _group);
                _redoStack.Clear();
            }

            _group = null;
            _rollback = false;
        }

        /// <summary>
        /// Marks the transaction so that Commit drops it.
        /// </summary>
        public void Rollback()
        {
            if (StartedGroup)
                _rollback = true;
        }

        public void Reset()
        {
            _undoStack.Clear();
            _redoStack.Clear();
            _group = null;
            _rollback = false;
        }

        public bool CanUndo() => _undoStack.Count > 0 || _group?.Commands.Count > 0 && !_rollback;

        public bool CanRedo() => _redoStack.Count > 0;

        public void Undo()
        {
            Commit();
            if (CanUndo() && Status == ServiceStatus.Running)
                Replay(_undoStack, _redoStack, command => command.UnExecute());
        }

        public void Redo()
        {
            if (CanRedo() && Status == ServiceStatus.Running)
                Replay(_redoStack, _undoStack, command => command.Execute());
        }

        /// <summary>
        /// Takes the last command of the source stack and runs it; a command that fails is lost
        /// from both stacks, one that runs marks the document modified.
        /// </summary>
        private void Replay(LinkedList<IHistoryCommand> source, LinkedList<IHistoryCommand> target, Func<IHistoryCommand, bool> run)
        {
            var command = source.Last.Value;
            source.RemoveLast();
            _replaying = true;
            try
            {
                if (run(command))
                {
                    Push(target, command);
                    if (_document != null)
                        _document.IsModified = true;
                }
            }
            finally
            {
                _replaying = false;
                _document?.SmartRefreshAllViews();
            }
        }

        private void Push(LinkedList<IHistoryCommand> stack, IHistoryCommand command)
        {
            stack.AddLast(command);
            // The redo stack takes one more, so that undoing a full undo stack fits in it.
            var limit = stack == _undoStack ? UndoLimit : UndoLimit + 1;
            while (stack.Count > limit)
            {
                stack.RemoveFirst();
            }
        }
    }
}
