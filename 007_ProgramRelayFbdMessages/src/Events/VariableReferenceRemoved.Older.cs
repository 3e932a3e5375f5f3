/*
 * Sealed event message whose only data is the target's Guid, assigned once at construction.
 */
namespace ProgramRelayFbd.Messages.Events
{
    using System;

    using CommandProcessor;

    public sealed class VariableReferenceRemoved : Event
    {
        public VariableReferenceRemoved(Guid targetUniqueId)
        {
            TargetUniqueId = targetUniqueId;
        }
    }
}
