using System;
using DomainTemplates;

namespace ProgramRelayFBD.DomainLayer.Events
{
    /// <summary>
    /// Represents an event that indicates whether elements were found during layout in <see cref="NStreamCore.Deserialize"/> method.
    /// </summary>
    public sealed class NodeZOrderDiscoveredEvent : DomainEvent
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NodeZOrderDiscoveredEvent"/> class.
        /// </summary>
        /// <param name="nodeUniqueId">The unique identifier of node<br></br>
        /// Must not be Guid.Empty</param>
        /// <param name="zOrder">Z-Order of node</param>
        public NodeZOrderDiscoveredEvent(Guid nodeUniqueId, int zOrder)
        {
            // According to the parameter doc, the id must not be Guid.Empty, but the constructor
            // does not check this. The Z-order is passed on exactly as it was read while the file
            // was deserialized.
            NodeUniqueId = nodeUniqueId;
            ZOrder = zOrder;
        }

        /// <summary>
        /// Returns the node unique identifier read from file by <see cref="NStreamCore.Deserialize"/> method
        /// </summary>
        public Guid NodeUniqueId { get; }

        /// <summary>
        /// Returns node Z-order read from file by <see cref="NStreamCore.Deserialize"/> method
        /// </summary>
        public int ZOrder { get; }
    }
}
