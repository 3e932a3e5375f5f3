/*
 * Domain event with the ids of a variable and of the target whose reference to it was removed.
 */
using DomainTemplates;
namespace ProgramRelayFBD.DomainLayer.ContainersVer2
{
    using System;
    using Jalmenex.General;

    public sealed class VariableReferenceRemovedEvent: DomainEvent
    {
        public Guid VariableUniqueId { get; }

        public Guid TargetUniqueId { get; }

        public VariableReferenceRemovedEvent(Guid variableUniqueId, Guid targetUniqueId)
        {
            VariableUniqueId = variableUniqueId;
            TargetUniqueId = targetUniqueId;
        }
    }
}
