/*
 * Maps a channel, range and polarity to a slot in a coefficient table where channel blocks
 * alternate between 4 and 8 slots. Polarity adds 2 for positive and 0 for negative, and any other
 * value throws.
 */
namespace ProgramRelayFBD.InfrastructureLayer.PresentationLayer.Calibrating.ConductWithDat.Models
{
    using System;
    using ProgramRelayFBD.PresentationLayer.Calibrating.PR100;

    internal class CdmCoefficientIndexCalculator : ICalibrationIndex
    {
        private readonly int _channelIndex;
        private readonly int _rangeIndex;
        private readonly int _polarityShift;

        public CdmCoefficientIndexCalculator(int channelIndex, int rangeIndex, CdmVoltagePolarity polarity)
        {
            _channelIndex = channelIndex;
            _rangeIndex = rangeIndex;
            _polarityShift = polarity switch
            {
                CdmVoltagePolarity.Positive => 2,
                CdmVoltagePolarity.Negative => 0,
                _ => throw new NotSupportedException()
            };
        }

        /// <summary>
        /// Example: channel 2, range 1 and positive polarity give 12 + 1 + 2 = 15.
        /// </summary>
        public int Index => CalculateShift(_channelIndex) + _rangeIndex + _polarityShift;

        private int CalculateShift(int index)
        {
            var shift = 0;
            // Adds 4 for each odd i and 8 for each even i, so channels 0, 1, 2 and 3 start at 0,
            // 4, 12 and 16.
            for (var i = 1; i <= index; i++)
            {
                shift += i % 2 == 0 ? 8 : 4;
            }

            return shift;
        }
    }
}
