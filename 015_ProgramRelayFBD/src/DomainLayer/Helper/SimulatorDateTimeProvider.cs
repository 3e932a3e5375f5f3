/*
 * Provides a simulated clock that keeps a fixed time until ResetTo replaces it or Add shifts it.
 * It starts at DateTime's default value, and DateTime.Add throws when the result falls outside
 * DateTime's range.
 */
using ProgramRelayFBD.ApplicationLayer.Simulation;

namespace ProgramRelayFBD.DomainLayer.Helper
{
    internal sealed class SimulatorDateTimeProvider : IDateTimeProvider
    {
        private System.DateTime _currenDateTime;

        public System.DateTime GetCurrentDateTime()
        {
            return _currenDateTime;
        }

        public void ResetTo(System.DateTime dateTime)
        {
            _currenDateTime = dateTime;
        }

        public void Add(System.TimeSpan timeSpan)
        {
            _currenDateTime = _currenDateTime.Add(timeSpan);
        }
    }
}
