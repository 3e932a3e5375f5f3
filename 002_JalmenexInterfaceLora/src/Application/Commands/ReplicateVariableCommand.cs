/*
 * Immutable request naming, by id, the variable that ReplicateVariableService copies into several
 * new variables.
 */
namespace Jalmenex.InterfaceLora.Application.Commands
{
    internal readonly struct ReplicateVariableCommand
    {
        public ReplicateVariableCommand(Guid variableId)
        {
            VariableId = variableId;
        }

        public Guid VariableId { get; }
    }
}
