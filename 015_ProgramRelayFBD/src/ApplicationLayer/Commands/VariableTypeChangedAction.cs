/*
 * Undoable change of a variable's type. Execute assigns the new type while a handler for
 * VariableTypeChangedEvent is registered, and the using block ends that registration after the
 * assignment. Before UnExecute restores the old type, it requires that the variable has no
 * external references left. It asks the reference service to remove the external references and
 * returns false, keeping the new type, if any remain.
 */
using DomainTemplates;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.Events;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using System.Linq;

namespace ProgramRelayFBD.ApplicationLayer.Commands
{
    internal sealed class VariableTypeChangedAction : IHistoryCommand
    {
        private readonly BaseVariableInfo _variable;
        private readonly VariableType _oldType;
        private readonly VariableType _newType;
        private readonly IDomainEventHandler<VariableTypeChangedEvent> _handler;
        private readonly IVariableReferenceService _variableReferenceService;

        public VariableTypeChangedAction(BaseVariableInfo variable,
            VariableType oldType,
            VariableType newType,
            IDomainEventHandler<VariableTypeChangedEvent> handler,
            IVariableReferenceService variableReferenceService)
        {
            _variable = variable;
            _handler = handler;
            _variableReferenceService = variableReferenceService;
            _oldType = oldType;
            _newType = newType;
        }

        public bool Execute()
        {
            using (DomainEvents.RegisterHandler<VariableTypeChangedEvent>(_handler.Handle))
            {
                _variable.TypeVariable = _newType;
            }

            return true;
        }

        public bool UnExecute()
        {
            if (HasExternalReferences())
            {
                // Unlike the array type command, every external reference is selected here,
                // whether or not the types are related. IsReferenceExternal is the predicate the
                // service uses to pick them.
                _variableReferenceService.Edit(_variable, Jalmenex.ExternalInterfaces.Properties.Resources.RemoveSelectedReferences, null, IsReferenceExternal);

                // The edit may leave some references in place, so the check is repeated. Any
                // external reference left means the undo is refused.
                if (HasExternalReferences())
                {
                    return false;
                }
            }

            using (DomainEvents.RegisterHandler<VariableTypeChangedEvent>(_handler.Handle))
            {
                _variable.TypeVariable = _oldType;
            }

            return true;
        }

        private bool HasExternalReferences()
        {
            // The value is true when at least one reference reports IsExternal.
            return _variable.GetReferences().Any(item => item.IsExternal());
        }

        private static bool IsReferenceExternal(BaseReferenceToVariableDescriptor reference)
        {
            return reference.IsExternal();
        }
    }
}
