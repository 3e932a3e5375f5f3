using System;
using DomainTemplates;

namespace ProgramRelayFBD.DomainLayer.Events
{
    /// <summary>
    /// Represents an event occurring when a task to save distortions that arise from moved tree
    /// model is completed
    /// </summary>
    internal sealed class TargetPlatformChangeCommitCreatedEvent : DomainEvent
    {
        /// <summary>
        /// This is the synchronous form of the commit event. The action runs only when a subscriber
        /// invokes it.
        /// </summary>
        public TargetPlatformChangeCommitCreatedEvent(Action commit)
        {
            Commit = commit;
        }

        /// <summary>
        /// Представляет команду, фиксирующую искажения
        /// </summary>
        public Action Commit { get; }
    }
}
