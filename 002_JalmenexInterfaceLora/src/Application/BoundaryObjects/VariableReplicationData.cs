/*
 * Immutable set of choices returned by the replication form: the base name, the first index, the
 * number of copies and the register step between them.
 */
namespace Jalmenex.InterfaceLora.Application.BoundaryObjects
{
    internal sealed class VariableReplicationData
    {
        public VariableReplicationData(string variableName, int startNumber, int count, int addressStep)
        {
            VariableName = variableName;
            StartNumber = startNumber;
            Count = count;
            AddressStep = addressStep;
        }

        public string VariableName { get; }

        public int StartNumber { get; }

        public int Count { get; }

        public int AddressStep { get; }
    }
}
