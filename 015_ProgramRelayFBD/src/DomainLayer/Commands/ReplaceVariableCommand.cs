/*
 * An undoable command that swaps one variable descriptor for another by passing a
 * VariableReplacedEvent to one handler. Execute sends the old-to-new pair and UnExecute sends the
 * reverse, so calling them in turn puts the original variable back.
 */
using Jalmenex.ExternalInterfaces;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.Commands
{
    internal sealed class ReplaceVariableCommand : IHistoryCommand
    {
        readonly IVariableDescriptor _oldVariable;
        readonly IVariableDescriptor _newVariable;
        readonly DomainTemplates.IDomainEventHandler<VariableReplacedEvent> _handler;

        public ReplaceVariableCommand(IVariableDescriptor oldVariable, IVariableDescriptor newVariable, DomainTemplates.IDomainEventHandler<VariableReplacedEvent> handler)
        {
            _oldVariable = oldVariable;
            _newVariable = newVariable;
            _handler = handler;
        }

        public bool Execute()
        {
            _handler.Handle(new VariableReplacedEvent(_oldVariable, _newVariable));
            return true;
        }

        public bool UnExecute()
        {
            // The undo is just the swapped argument order. Both methods return true whatever the
            // handler does.
            _handler.Handle(new VariableReplacedEvent(_newVariable, _oldVariable));
            return true;
        }
    }
}
