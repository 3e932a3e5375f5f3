/*
 * Carries a read-only snapshot of GUIDs in UnhandledIdentifiers.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ST
{
    public class SerializeOnlyResult
    {
        public IReadOnlyList<Guid> UnhandledIdentifiers { get; }

        public SerializeOnlyResult(IEnumerable<Guid> unhandledIdentifiers)
        {
            // ToArray copies the input once, so later changes to the source sequence are not seen
            // here.
            UnhandledIdentifiers = unhandledIdentifiers.ToArray();
        }
    }
}
