/*
 * Event reporting whether redo is available for the function with the given Guid, with the state
 * held in IsAvailable.
 */
using CommandProcessor;
using System;

namespace STContext.Messages.Events
{
    public class AvailabilityOfRedoChangedEvent : Event
    {
        public Guid FunctionId { get; }
        public bool IsAvailable { get; }
        public AvailabilityOfRedoChangedEvent(Guid functionId, bool isAvailable)
        {
            FunctionId = functionId;
            IsAvailable = isAvailable;
        }
    }
}
