/*
 * Holds the fields shared by every variable snapshot in an immutable object: its unique id, owner
 * id, comment and untyped default value.
 */
using System;

namespace ProgramRelayFBD.DomainLayer.VariableDescriptors
{
    public sealed class VariableSnapshot
    {
        public VariableSnapshot(Guid uniqueId, Guid ownerUniqueId, string comment, object defaultValue)
        {
            UniqueId = uniqueId;
            OwnerUniqueId = ownerUniqueId;
            Comment = comment;
            DefaultValue = defaultValue;
        }

        public Guid UniqueId { get; }

        public Guid OwnerUniqueId { get; }

        public string Comment { get; }

        public object DefaultValue { get; }
    }
}
