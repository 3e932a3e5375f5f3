/*
 * Adds a Guid modification label to local library component data; the label is stored as passed.
 */
using System;

namespace ProgramRelayFBD.ApplicationLayer.OnlineResources.BoundaryObjects
{
    public class StComponentData : LocalLibraryComponentData
    {
        public Guid ModificationLabel { get; }

        public StComponentData(Guid modificationLabel)
        {
            ModificationLabel = modificationLabel;
        }
    }
}
