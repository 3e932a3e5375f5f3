/*
 * Groups the usages that belong to one owner Guid. The usage sequence is copied into an array
 * once, so later changes to the source sequence do not affect this object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace STContext.Messages
{
    public class CompilationUnitUsages
    {
        public Guid OwnerUniqueId { get; }
        public IReadOnlyCollection<CompilationUnitUsage> Usages { get; }

        public CompilationUnitUsages(Guid ownerUniqueId, IEnumerable<CompilationUnitUsage> usages)
        {
            this.OwnerUniqueId = ownerUniqueId;
            this.Usages = usages.ToArray();
        }
    }
}
