/*
 * Snapshots the modification labels of imported components into an array, so the source sequence
 * is enumerated only once.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ProgramRelayFBD.ApplicationLayer.Importing
{
    public readonly struct ImportComponentResponce
    {
        public ImportComponentResponce(IEnumerable<Guid> modificationLabels)
        {
            ModificationLabels = modificationLabels.ToArray();
        }

        public IReadOnlyCollection<Guid> ModificationLabels { get; }
    }
}
