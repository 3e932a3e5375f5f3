/*
 * Domain event naming the visualization target and the variable whose reference was removed. Its
 * ids are stored without any check.
 */
using System;
using DomainTemplates;

namespace ProgramRelayFBD.DomainLayer.VariableDescriptors.VariableReferences
{
    public sealed class VariableReferenceFromVisualizationRemovedEvent : DomainEvent
    {
        public VariableReferenceFromVisualizationRemovedEvent(Guid targetUniqueId, Guid variableUniqueId)
        {
            TargetUniqueId = targetUniqueId;
            VariableUniqueId = variableUniqueId;

        }

        public Guid TargetUniqueId { get; }

        public Guid VariableUniqueId { get; }
    }
}
