/*
 * Two domain events that only carry data. One reports the simulator's current time as a TimeSpan
 * and can only be created inside this assembly. The other carries an activated interval as a uint.
 */
using System;
using DomainTemplates;

namespace ProgramRelayFBD.DomainLayer.Simulation;
public sealed class SimulatorCurrentTimeChangedEvent : DomainEvent
{
    public TimeSpan CurrentTime { get; }
        
    internal SimulatorCurrentTimeChangedEvent(TimeSpan currentTime)
    {
        CurrentTime = currentTime;
    }
}

internal class TimeIntervalActivatedEvent : DomainEvent
{
    public uint Interval { get; }
    public TimeIntervalActivatedEvent(uint interval)
    {
        Interval = interval;
    }
}
