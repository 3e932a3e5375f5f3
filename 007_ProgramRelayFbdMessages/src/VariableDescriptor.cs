/*
 * Bundles a variable's identifier, name and type, all set once by the constructor with no setters
 * to change them later.
 */
using System;

namespace ProgramRelayFbd.Messages
{
    public sealed class VariableDescriptor
    {
        public Guid UniqueId { get; }
        public string NameVariable { get; }

        public VariableType Type { get; }

        public VariableDescriptor(Guid uniqueId, string nameVariable, VariableType type)
        {
            this.UniqueId = uniqueId;
            this.NameVariable = nameVariable;
            this.Type = type;
        }

        /// <summary>
        /// Only a UniqueId equal to Guid.Empty makes the descriptor empty, and NameVariable and
        /// Type play no part in the check.
        /// </summary>
        public bool IsEmpty { get { return object.Equals(this.UniqueId, Guid.Empty); }}
    }
}
