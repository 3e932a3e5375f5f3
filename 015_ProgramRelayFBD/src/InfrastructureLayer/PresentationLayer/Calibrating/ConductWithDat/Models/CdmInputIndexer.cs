/*
 * Computes the position of a channel's measured input, with one block of totalChannels entries per
 * polarity: negative in block 1 and positive in block 2.
 */
namespace ProgramRelayFBD.InfrastructureLayer.PresentationLayer.Calibrating.ConductWithDat.Models
{
    using System;
    using ProgramRelayFBD.PresentationLayer.Calibrating.PR100;

    internal class CdmInputIndexer : IInputIndexer
    {
        private readonly int _channelIndex;
        private readonly int _totalChannels;
        private readonly int _multiplier;

        public CdmInputIndexer(int channelIndex, int totalChannels, CdmVoltagePolarity polarity)
        {
            _channelIndex = channelIndex;
            _totalChannels = totalChannels;
            _multiplier = polarity switch
            {
                CdmVoltagePolarity.Positive => 2,
                CdmVoltagePolarity.Negative => 1,
                _ => throw new NotSupportedException()
            };
        }

        /// <summary>
        /// Example: with 8 channels, channel 3 gives 2 × 8 + 3 = 19 for positive polarity and 8 + 3
        /// = 11 for negative.
        /// </summary>
        public int Index => _multiplier * _totalChannels + _channelIndex;
    }
}
