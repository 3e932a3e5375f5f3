/*
 * Simulated clock: its time changes only through ResetTo, which sets it, and Add, which advances
 * it by a span. Until ResetTo is called it holds default(DateTime).
 */
using System;
using ProgramRelayFBD.ApplicationLayer.Simulation;


namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Simulation
{
    internal sealed class DateTimeProvider : IDateTimeProvider
    {
        private DateTime _currenDateTime;

        public DateTime GetCurrentDateTime()
        {
            return _currenDateTime;
        }

        public void ResetTo(DateTime dateTime)
        {
            _currenDateTime = dateTime;
        }

        public void Add(TimeSpan timeSpan)
        {
            // A negative span moves the clock backwards.
            _currenDateTime = _currenDateTime.Add(timeSpan);
        }
    } 
}
