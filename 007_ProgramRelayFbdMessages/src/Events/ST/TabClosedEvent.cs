/*
 * Event carrying the Guid of a program element; the constructor stores it without checks.
 */
using System;
using CommandProcessor;

namespace ProgramRelayFbd.Messages.Events.ST
{
    public class TabClosedEvent : Event
    {
        public Guid CalledProgramElementUId { get; }

        public TabClosedEvent(Guid calledProgramElementUId)
        {
            CalledProgramElementUId = calledProgramElementUId;
        }
    }
}
