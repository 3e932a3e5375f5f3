/*
 * Undo and redo for one ST unit, identified by the id given at construction, sent as commands to
 * the ST context processor. The can-undo and can-redo answers do not query the processor: they
 * report two flags that start false and change only through the internal Enable and Disable
 * methods.
 */
using CommandProcessor;
using Jalmenex.ExternalInterfaces.Interfaces;
using STContext.Messages.Commands;
using Jalmenex.General.Interfaces;

namespace ProgramRelayFBD.ApplicationLayer.ST
{
    public sealed class HistoryService : IHistoryService
    {
        private bool _canUndo;
        private bool _canRedo;
        private readonly ICommandProcessor _stContextProcessor;
        private readonly Guid _funtionUId;

        public HistoryService(Guid funtionUId, ICommandProcessor stContextProcessor)
        {
            _stContextProcessor = stContextProcessor ?? throw new ArgumentNullException(nameof(stContextProcessor));
            _funtionUId = funtionUId;
        }

        /// <summary>
        /// A ContractException from the command is rethrown as InvalidOperationException carrying
        /// the message of its innermost exception, so callers catch one exception type.
        /// </summary>
        public void Undo()
        {
            try
            {
                _stContextProcessor
                    .Handle(new UndoCommand(_funtionUId))
                    .ThrowIfCommandExecutedWithException();
            }
            catch (ContractException ex)
            {
                throw new InvalidOperationException(ex.GetBaseException().Message);
            }
        }

        public void Redo()
        {
            try
            {
                _stContextProcessor
                    .Handle(new RedoCommand(_funtionUId))
                    .ThrowIfCommandExecutedWithException();
            }
            catch (ContractException ex)
            {
                throw new InvalidOperationException(ex.GetBaseException().Message);
            }
        }

        /// <summary>
        /// Reports the stored flag only; it stays false until EnableUndo is called.
        /// </summary>
        public bool CanUndo()
        {
            return _canUndo;
        }

        public bool CanRedo()
        {
            return _canRedo;
        }

        internal void EnableUndo()
        {
            _canUndo = true;
        }

        internal void DisableUndo()
        {
            _canUndo = false;
        }

        internal void EnableRedo()
        {
            _canRedo = true;
        }

        internal void DisableRedo()
        {
            _canRedo = false;
        }
    }
}
