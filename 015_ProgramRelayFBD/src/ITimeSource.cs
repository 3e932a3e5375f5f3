/*
 * Declares a source of time as an unsigned number and a date.
 */
using System;

namespace ProgramRelayFBD
{
    public interface ITimeSource
    {
        uint GetTime();
        DateTime GetDate();
    }
}
