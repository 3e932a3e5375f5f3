/*
 * Immutable input for the replication form: the name to offer and the smallest register step,
 * which ReplicateVariableService sets to the original's register count.
 */
namespace Jalmenex.InterfaceLora.Application.Commands
{
    internal readonly struct ShowReplicationFormCommand
    {
        public ShowReplicationFormCommand(string variableName,
            int minAddressStep)
        {
            VariableName = variableName;
            MinAddressStep = minAddressStep;
        }

        public string VariableName { get; }

        public int MinAddressStep { get; }
    }
}
