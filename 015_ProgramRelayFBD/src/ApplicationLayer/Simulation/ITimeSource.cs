using System;

namespace ProgramRelayFBD.ApplicationLayer.Simulation
{
    /// <summary>
    /// Simulation time in milliseconds held as uint.
    /// </summary>
    public interface ITimeSource
    {
        /// <summary>
        /// Current simulated time in ms.
        /// </summary>
        uint GetCurrentTimeInMs();

        /// <summary>
        /// Adds valueMs to simulated time.
        /// </summary>
        void StepTime(uint valueMs);

        /// <summary>
        /// Sets simulated time back to its start.
        /// </summary>
        void ResetTime();

        /// <summary>
        ///Возвращает текущее время, используемое внутри симулятора, в формате TimeSpan.
        /// </summary>
        TimeSpan GetCurrentTime();
    }
}
