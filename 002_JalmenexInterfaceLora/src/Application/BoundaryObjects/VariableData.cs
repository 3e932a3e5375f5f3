/*
 * Immutable snapshot of one device variable (its id, name, type, register and comment) that
 * ReplicateVariableService returns for each variable it creates. All values are fixed at
 * construction.
 */
using Jalmenex.ProgrammableRelay;

namespace Jalmenex.InterfaceLora.Application.BoundaryObjects
{
    internal sealed class VariableData
    {
        public VariableData(Guid variableId, string name, VariableType type, uint register, string comment)
        {
            VariableId = variableId;
            Name = name;
            Type = type;
            Register = register;
            Comment = comment;
        }

        public Guid VariableId { get; }

        public string Name { get; }

        public VariableType Type { get; }

        public uint Register { get; }

        public string Comment { get; }
    }
}
