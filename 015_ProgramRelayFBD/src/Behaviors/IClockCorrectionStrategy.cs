namespace ProgramRelayFBD.Behaviors
{
    /// <summary>
    /// Device-specific way of writing the clock correction.
    /// </summary>
    interface IClockCorrectionStrategy
    {
        /// <summary>
        /// Записать поправку
        /// </summary>
        /// <param name="deviation">Поправка в секундах</param>
        void WriteCorrection(Device device, float deviation);
    }
}
