/*
 * Declares reading the current DateTime, resetting it to a given value, and advancing it by a
 * TimeSpan.
 */
using System;

namespace ProgramRelayFBD.ApplicationLayer.Simulation;

public interface IDateTimeProvider
{
    DateTime GetCurrentDateTime();
    void ResetTo(DateTime dateTime);
    void Add(TimeSpan timeSpan);
}
