/*
 * Event reporting whether undo is available for the function with the given Guid, with the state
 * held in IsAvailable.
 */
using CommandProcessor;
using System;

namespace STContext.Messages.Events
{
    public class AvailabilityOfUndoChangedEvent : Event
    {
        public Guid FunctionId { get; }
        public bool IsAvailable { get; }
        public AvailabilityOfUndoChangedEvent(Guid functionId, bool isAvailable)
        {
            FunctionId = functionId;
            IsAvailable = isAvailable;
        }
    }
}
