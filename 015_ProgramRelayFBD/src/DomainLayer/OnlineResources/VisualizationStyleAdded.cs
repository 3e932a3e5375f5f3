using System;
using DomainTemplates;

namespace ProgramRelayFBD.DomainLayer.OnlineResources
{
    /// <summary>
    /// Raised when a style of the screens has been imported into the visualization of the
    /// project.
    /// </summary>
    public sealed class VisualizationStyleAdded : DomainEventAsync
    {
        public Guid StyleUniqueId { get; }

        public VisualizationStyleAdded(Guid styleUniqueId)
        {
            StyleUniqueId = styleUniqueId;
        }
    }
}
