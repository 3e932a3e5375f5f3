/*
 * Declares a clock that can be read, reset and advanced.
 */
using System;

namespace ProgramRelayFBD.DomainLayer.Interfaces
{
    public interface IDateTimeProvider
    {
        DateTime GetCurrentDateTime();
        void ResetTo(DateTime dateTime);
        void Add(TimeSpan timeSpan);
    }
}
