/*
 * Gives the current date and time behind an interface that can be replaced.
 */
using System;

namespace ProgramRelayFBD.ApplicationLayer
{
    public interface IDateTimeProvider
    {
        DateTime GetCurrentDateTime();
    }
}
