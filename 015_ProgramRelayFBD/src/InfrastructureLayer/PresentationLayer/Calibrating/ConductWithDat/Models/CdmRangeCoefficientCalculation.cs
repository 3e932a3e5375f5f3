/*
 * Wraps one CDM range calibration. It takes three user-entered resistances and three
 * device-measured voltages and stores them as low, mid and high. Calculate passes them to
 * CdmCoefficientCalculator to produce A, then B, then C. The result is a dictionary keyed "CDM.A",
 * "CDM.B" and "CDM.C", with values narrowed to float.
 */
namespace ProgramRelayFBD.InfrastructureLayer.PresentationLayer.Calibrating.ConductWithDat.Models
{
    using System;
    using System.Collections.Generic;
    using ProgramRelayFBD.PresentationLayer.Calibrating.PR100;

    internal sealed class CdmRangeCoefficientCalculation : ICoefficientCalculation
    {
        private readonly double _userLowKOhmInput;
        private readonly double _userMidKOhmInput;
        private readonly double _userHighKOhmInput;
        private readonly double _lowVoltage;
        private readonly double _midVoltage;
        private readonly double _highVoltage;

        public CdmRangeCoefficientCalculation(
            IList<float> userInputs,
            Dictionary<int, float> deviceMeasured)
        {
            // A null list also fails this check, because the null-conditional count is null and
            // not 3.
            if (userInputs?.Count != 3)
            {
                throw new AggregateException(nameof(userInputs));
            }

            if (deviceMeasured?.Count != 3)
            {
                throw new AggregateException(nameof(deviceMeasured));
            }

            _userLowKOhmInput = userInputs[0];
            _userMidKOhmInput = userInputs[1];
            _userHighKOhmInput = userInputs[2];

            // Measured values are looked up by the keys 0, 1 and 2, so a dictionary with three
            // other keys passes the count check and then throws KeyNotFoundException here.
            _lowVoltage = deviceMeasured[0];
            _midVoltage = deviceMeasured[1];
            _highVoltage = deviceMeasured[2];
        }

        public Dictionary<string, float> Calculate()
        {
            var cdmA = CdmCoefficientCalculator.CalculateCdmA(
                _userLowKOhmInput,
                _userMidKOhmInput,
                _userHighKOhmInput,
                _lowVoltage,
                _midVoltage,
                _highVoltage);

            var cdmB = CdmCoefficientCalculator.CalculateCdmB(
                _userMidKOhmInput,
                _userHighKOhmInput,
                _midVoltage,
                _highVoltage,
                cdmA);

            var cdmC = CdmCoefficientCalculator.CalculateCdmC(
                _userHighKOhmInput,
                _highVoltage,
                cdmA,
                cdmB);

            return new()
            {
                { "CDM.A", (float)cdmA },
                { "CDM.B", (float)cdmB },
                { "CDM.C", (float)cdmC }
            };
        }
    }
}
