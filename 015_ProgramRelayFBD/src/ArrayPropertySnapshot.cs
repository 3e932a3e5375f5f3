/*
 * Captures array property names and item snapshots as arrays; the constructor enumerates each
 * input once, so later changes to the source sequences do not reach the snapshot.
 */
using System.Collections.Generic;
using System.Linq;

namespace ProgramRelayFBD
{
    public sealed class ArrayPropertySnapshot
    {
        public string[] UniquePropertyNames { get; }

        public PropertyItemSnapshot[] PropertyItemSnapshots { get; }

        public ArrayPropertySnapshot(IEnumerable<string> uniquePropertyNames, IEnumerable<PropertyItemSnapshot> propertyItemSnapshots)
        {
            UniquePropertyNames = uniquePropertyNames.ToArray();
            PropertyItemSnapshots = propertyItemSnapshots.ToArray();
        }
    }
}
