/*
 * Internal domain event that lists the ids of the function block instances that were called,
 * together with the id of the instance that owns them.
 */
using System.Collections.Generic;
using System.Linq;
using DomainTemplates;

namespace ProgramRelayFBD.DomainLayer.ST.Events;

internal class FunctionBlockInstanceCalledEvent : DomainEvent
{
    public int[] InstanceIdentificators { get; }

    public int OwnerInstanceId { get; }

    public FunctionBlockInstanceCalledEvent(IEnumerable<int> instanceIdentificators, int ownerInstanceId)
    {
        OwnerInstanceId = ownerInstanceId;
        // ToArray snapshots the sequence, so a lazy or later-changed source does not alter the
        // event; a null sequence throws.
        InstanceIdentificators = instanceIdentificators.ToArray();
    }
}
