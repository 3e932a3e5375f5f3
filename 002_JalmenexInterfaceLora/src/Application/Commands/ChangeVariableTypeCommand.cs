/*
 * Immutable request handled by ChangeVariableTypeService: the id of the variable to change and its
 * new type.
 */
using Jalmenex.ProgrammableRelay;

namespace Jalmenex.InterfaceLora.Application.Commands
{
    internal readonly struct ChangeVariableTypeCommand
    {
        public ChangeVariableTypeCommand(Guid variableId, VariableType newType)
        {
            VariableId = variableId;
            NewType = newType;
        }

        public Guid VariableId { get; }
        public VariableType NewType { get; }
    }
}
