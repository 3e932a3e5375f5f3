/*
 * Immutable request naming a variable by id and the read or write mode to give it.
 */
using Jalmenex.InterfaceLora.Domain;

namespace Jalmenex.InterfaceLora.Application.Commands
{
    internal readonly struct ChangeVariableModeCommand
    {
        public ChangeVariableModeCommand(Guid variableId, VariableMode mode)
        {
            VariableId = variableId;
            Mode = mode;
        }

        public Guid VariableId { get; }
        public VariableMode Mode { get; }
    }
}
