using System;

namespace ProgramRelayFBD.ApplicationLayer.OnlineResources.BoundaryObjects
{
    /// <summary>
    /// A visualization style of the local library, known by its id and the id of its modification.
    /// </summary>
    public class VisualizationStyleComponentData : LocalLibraryComponentData
    {
        public Guid UniqueId { get; }
        public Guid ModificationId { get; }

        public VisualizationStyleComponentData(Guid uniqueId, Guid modificationId)
        {
            UniqueId = uniqueId;
            ModificationId = modificationId;
        }
    }
}
