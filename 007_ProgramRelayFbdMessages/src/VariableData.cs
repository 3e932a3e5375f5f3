/*
 * Base description of a variable: Guid, name, type and optional comment, fixed at construction;
 * RemoteNetworkVariableData derives from it.
 */
using System;

namespace ProgramRelayFbd.Messages
{
    public class VariableData
    {
        public Guid UniqueId { get; }
        public string NameVariable { get; }
        public VariableType Type { get; }
        public string Comment { get; }
        
        public VariableData(Guid uniqueId, string nameVariable, VariableType type, string comment = null)
        {
            UniqueId = uniqueId;
            NameVariable = nameVariable;
            Type = type;
            Comment = comment;
        }

        /// <summary>
        /// Recomputed on each read: true only when UniqueId is Guid.Empty, whatever the name or
        /// type.
        /// </summary>
        public bool IsEmpty => UniqueId.Equals(Guid.Empty);
    }
}
