/*
 * Undoable change of an array variable's array type. Execute assigns the new type while a handler
 * for ArrayTypeChangedEvent is registered, and the using block ends that registration right after
 * the assignment. UnExecute restores the old type only when no element reference is left that
 * would not fit it. It asks the reference service to remove the references that do not fit, and it
 * returns false, leaving the new type in place, when any of them remain.
 */
using DomainTemplates;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.Events;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.DomainLayer.VariableDescriptors;
using ProgramRelayFBD.Properties;
using System.Linq;

namespace ProgramRelayFBD.ApplicationLayer.Commands
{
    internal sealed class ChangedArrayTypeCommand : IHistoryCommand
    {
        private readonly ArrayVariableInfo _arrayInfo;
        private readonly ArrayType _oldType;
        private readonly ArrayType _newType;
        private readonly IDomainEventHandler<ArrayTypeChangedEvent> _handler;
        private readonly IVariableReferenceService _variableReferenceService;

        public ChangedArrayTypeCommand(ArrayVariableInfo arrayInfo,
            ArrayType oldType,
            ArrayType newType,
            IDomainEventHandler<ArrayTypeChangedEvent> handler,
            IVariableReferenceService variableReferenceService)
        {
            _arrayInfo = arrayInfo;
            _oldType = oldType;
            _newType = newType;
            _handler = handler;
            _variableReferenceService = variableReferenceService;
        }

        public bool Execute()
        {
            using (DomainEvents.RegisterHandler<ArrayTypeChangedEvent>(_handler.Handle))
            {
                _arrayInfo.ArrayType = _newType;
            }

            return true;
        }

        public bool UnExecute()
        {
            // The elements are taken into an array once, before the reference service runs, so
            // every IsExternal call below searches the same set of elements.
            var arrayElements = _arrayInfo.GetElementsWithReferences().ToArray();

            if (_arrayInfo.GetElementsReferences().Any(reference => IsExternal(reference)))
            {
                _variableReferenceService.Edit(_arrayInfo, Jalmenex.ExternalInterfaces.Properties.Resources.RemoveSelectedReferences, null, reference => IsExternal(reference));

                // The edit may leave some references in place. When any of them still fail the
                // check, the undo is refused.
                if (_arrayInfo.GetElementsReferences().Any(reference => IsExternal(reference)))
                {
                    return false;
                }
            }

            using (DomainEvents.RegisterHandler<ArrayTypeChangedEvent>(_handler.Handle))
            {
                _arrayInfo.ArrayType = _oldType;
            }

            return true;

            // An internal reference never blocks the undo. A non-internal reference blocks it when
            // the element type differs, when no captured element owns it, when the element has
            // fewer indexes than the old type has ranges, or when any index falls outside its old
            // range. For example, with an old range of 0..3 and an element index of 5, the
            // reference blocks the undo.
            bool IsExternal(Jalmenex.ProgrammableRelay.BaseReferenceToVariableDescriptor reference)
            {
                if (reference.IsInternal())
                {
                    return false;
                }

                if (_oldType.ElementType != _newType.ElementType)
                {
                    return true;
                }

                if (!(arrayElements.FirstOrDefault(variable => variable.GetReferences().Contains(reference)) is IArrayElementVariableInfo elementVariable))
                {
                    return true;
                }

                var elementIndexes = elementVariable.ElementIndexes;

                if (elementIndexes.Count() < _oldType.Ranges.Count)
                {
                    return true;
                }

                for (var i = 0; i < _oldType.Ranges.Count; i++)
                {
                    var index = elementIndexes[i];

                    if (index < _oldType.Ranges[i].StartIndex 
                        || index > _oldType.Ranges[i].EndIndex)
                    {
                        return true;
                    }
                }

                return false;
            }
        }
    }
}
