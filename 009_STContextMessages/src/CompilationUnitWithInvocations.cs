/*
 * Pairs an owner unit Guid with the Guids of the units it invokes. The constructor argument
 * ownerUniqueId is stored in OwnerUnit, and the invoked list is copied into an array.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace STContext.Messages
{
    public class CompilationUnitWithInvocations
    {
        public Guid OwnerUnit { get; }

        public IReadOnlyCollection<Guid> NestedInvokedUnits { get; }

        public CompilationUnitWithInvocations(Guid ownerUniqueId, IEnumerable<Guid> nestedInvokedUnits)
        {
            this.OwnerUnit = ownerUniqueId;
            this.NestedInvokedUnits = nestedInvokedUnits.ToArray();

        }
    }
}
