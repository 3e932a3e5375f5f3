/*
 * Plain data holder for a variable's name, storage type and data type; Variable validates these
 * values when it is rebuilt from a snapshot.
 */
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.ST
{
    public sealed class VariableSnapshot
    {
        public VariableSnapshot(string name, StorageType storageType, VariableType type)
        {
            Name = name;
            StorageType = storageType;
            Type = type;
        }

        public string Name { get; }

        public StorageType StorageType { get; }

        public VariableType Type { get; }
    }
}
