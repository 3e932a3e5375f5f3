/*
 * Turns one channel's six user-entered reference values into an ordered list of calibration
 * actions. The list starts with two sensor configuration writes, followed by six prompted
 * measurement steps and a final step that computes and writes coefficients. Each measurement step
 * measures both the positive and the negative voltage and stores them in one of four dictionaries:
 * lower or higher range, positive or negative polarity. The final coefficient step reads those
 * same dictionaries through closures, so it gives valid results only after all six measurement
 * steps have run in order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.InfrastructureLayer.PresentationLayer.Calibrating.ConductWithDat.Models;
using ProgramRelayFBD.PresentationLayer.Calibrating.PR100;
using ProgramRelayFBD.PresentationLayer.Calibrating.PR100.Factories;

namespace ProgramRelayFBD.PresentationLayer.Calibrating.ConductWithDat.Presenters
{
    internal class CdmCalibrationStepsFactory : CalibrationStepsFactory
    {
        /// <summary>
        /// Measurement indexers for the positive and negative polarity; each one is handed to its
        /// own CalibrationMeasurmentStep.
        /// </summary>
        private readonly CdmInputIndexer _positiveIndexer;
        private readonly CdmInputIndexer _negativeIndexer;

        public CdmCalibrationStepsFactory(
            float filterTime,
            int channelsCount,
            int channel,
            IParametersCommunication communication,
            CdmInputIndexer positiveIndexer,
            CdmInputIndexer negativeIndexer)
            : base(filterTime, channelsCount, channel, communication)
        {
            _positiveIndexer = positiveIndexer ?? throw new ArgumentNullException(nameof(positiveIndexer));
            _negativeIndexer = negativeIndexer ?? throw new ArgumentNullException(nameof(negativeIndexer));
        }

        /// <summary>
        /// Reading this property throws, so any base-class path that uses it cannot be used with
        /// this factory; write failures here use a fixed resource message instead.
        /// </summary>
        protected override string ErrorMessageTemplate => throw new NotSupportedException();

        /// <summary>
        /// Возвращает шаги калибровки канала.
        /// </summary>
        /// <returns>Список шагов калибровки</returns>
        public override IEnumerable<(Action step, string message, int channel)> CreateSteps(
            int channel,
            List<float> userInput,
            IInputIndexer indexer)
        {
            // One measurement step object per polarity serves both ranges, while separate
            // dictionaries keep the lower-range and higher-range readings apart.
            var measurePositiveVoltageStep = new CalibrationMeasurmentStep(_filterParameter, _positiveIndexer, _communication);
            var measuredLowPositiveValues = new Dictionary<int, float>();
            var measuredHighPositiveValues = new Dictionary<int, float>();
            var measureNegativeVoltageStep = new CalibrationMeasurmentStep(_filterParameter, _negativeIndexer, _communication);
            var measuredLowNegativeValues = new Dictionary<int, float>();
            var measuredHighNegativeValues = new Dictionary<int, float>();
            // WriteCoeficients is a local function, so it captures userInput, channel and the four
            // dictionaries and sees whatever the earlier steps stored by the time it runs.
            var coefWriteStep = new Action(WriteCoeficients);
            // The two configuration writes carry empty messages and come before any prompt, so the
            // input is configured before the first measurement.
            var insideSteps = new List<(Action, string, int)>
            {
                (WriteInputSensorType(1), string.Empty, channel),
                (WriteAnalogSensorMode(0), string.Empty, channel)
            };
            // AddRange enumerates the iterator at once, so the prompts are formatted now, and a
            // userInput with fewer than six entries throws here rather than during calibration.
            insideSteps.AddRange(SetupMeasureSteps());
            // Appended last, so the coefficient write runs only after every measurement step has
            // filled the dictionaries.
            insideSteps.Add((coefWriteStep, string.Empty, int.MaxValue));
            return insideSteps;

            IEnumerable<(Action step, string message, int channel)> SetupMeasureSteps()
            {
                // Within each range, keys 0, 1 and 2 match the order of that range's three user
                // values, which the coefficient calculation pairs with them later.
                var measureLowRangeLowPositive = Measure(measurePositiveVoltageStep, measuredLowPositiveValues, 0);
                var measureMidRangeLowPositive = Measure(measurePositiveVoltageStep, measuredLowPositiveValues, 1);
                var measureMaxRangeLowPositive = Measure(measurePositiveVoltageStep, measuredLowPositiveValues, 2);


                var measureLowRangeLowNegative = Measure(measureNegativeVoltageStep, measuredLowNegativeValues, 0);
                var measureMidRangeLowNegative = Measure(measureNegativeVoltageStep, measuredLowNegativeValues, 1);
                var measureMaxRangeLowNegative = Measure(measureNegativeVoltageStep, measuredLowNegativeValues, 2);


                var measureLowRangeHighPositive = Measure(measurePositiveVoltageStep, measuredHighPositiveValues, 0);
                var measureMidRangeHighPositive = Measure(measurePositiveVoltageStep, measuredHighPositiveValues, 1);
                var measureMaxRangeHighPositive = Measure(measurePositiveVoltageStep, measuredHighPositiveValues, 2);

                var measureLowRangeHighNegative = Measure(measureNegativeVoltageStep, measuredHighNegativeValues, 0);
                var measureMidRangeHighNegative = Measure(measureNegativeVoltageStep, measuredHighNegativeValues, 1);
                var measureMaxRangeHighNegative = Measure(measureNegativeVoltageStep, measuredHighNegativeValues, 2);

                // Each wrapper measures positive and then negative polarity at the same reference
                // point, so one user setting produces both readings for that point.
                var lowRangeMeasureWrapper = new Action(() => { measureLowRangeLowPositive(); measureLowRangeLowNegative(); });
                var midRangeMeasureWrapper = new Action(() => { measureMidRangeLowPositive(); measureMidRangeLowNegative(); });
                var maxRangeMeasureWrapper = new Action(() => { measureMaxRangeLowPositive(); measureMaxRangeLowNegative(); });

                var highRangeMeasureWrapper = new Action(() => { measureLowRangeHighPositive(); measureLowRangeHighNegative(); });
                var midRangeHighMeasureWrapper = new Action(() => { measureMidRangeHighPositive(); measureMidRangeHighNegative(); });
                var maxRangeHighMeasureWrapper = new Action(() => { measureMaxRangeHighPositive(); measureMaxRangeHighNegative(); });

                // The prompt shows a one-based channel number. For example, channel 0 with
                // userInput[0] = 100 formats the prompt with 1 and 100.
                yield return (lowRangeMeasureWrapper, string.Format(Properties.Resources.Calibration_MeasureCdmUserStep, channel + 1, userInput[0]), channel);
                yield return (midRangeMeasureWrapper, string.Format(Properties.Resources.Calibration_MeasureCdmUserStep, channel + 1, userInput[1]), channel);
                yield return (maxRangeMeasureWrapper, string.Format(Properties.Resources.Calibration_MeasureCdmUserStep, channel + 1, userInput[2]), channel);
                yield return (highRangeMeasureWrapper, string.Format(Properties.Resources.Calibration_MeasureCdmUserStep, channel + 1, userInput[3]), channel);
                yield return (midRangeHighMeasureWrapper, string.Format(Properties.Resources.Calibration_MeasureCdmUserStep, channel + 1, userInput[4]), channel);
                yield return (maxRangeHighMeasureWrapper, string.Format(Properties.Resources.Calibration_MeasureCdmUserStep, channel + 1, userInput[5]), channel);
            }

            void WriteCoeficients()
            {
                // Range index 0 is the lower range and 1 is the higher range, combined with the
                // polarity to select where each coefficient set is written.
                var coefLowerPositiveIndexer = new CdmCoefficientIndexCalculator(channel, 0, CdmVoltagePolarity.Positive);
                var coefLowerNegativeIndexer = new CdmCoefficientIndexCalculator(channel, 0, CdmVoltagePolarity.Negative);
                var coefHigherPositiveIndexer = new CdmCoefficientIndexCalculator(channel, 1, CdmVoltagePolarity.Positive);
                var coefHigherNegativeIndexer = new CdmCoefficientIndexCalculator(channel, 1, CdmVoltagePolarity.Negative);

                // Take(3) pairs the first three user values, by default 100, 15 and 6, with the
                // lower-range readings; Skip(3) pairs the remaining three with the higher-range
                // readings.
                var lowPositiveRangeForChannel = new CdmRangeCoefficientCalculation(userInput.Take(3).ToList(), measuredLowPositiveValues);
                var lowNegativeRangeForChannel = new CdmRangeCoefficientCalculation(userInput.Take(3).ToList(), measuredLowNegativeValues);
                var highPositiveRangeForChannel = new CdmRangeCoefficientCalculation(userInput.Skip(3).ToList(), measuredHighPositiveValues);
                var highNegativeRangeForChannel = new CdmRangeCoefficientCalculation(userInput.Skip(3).ToList(), measuredHighNegativeValues);

                // Each key/value pair from Calculate becomes a float Parameter tagged with its
                // range/polarity index; the value is stored as text through ToString.
                var lowPositiveCoefficients = lowPositiveRangeForChannel.Calculate().Select(p => new Parameter(p.Key, typeof(float), coefLowerPositiveIndexer.Index) { Value = p.Value.ToString() }).ToArray();
                var lowNegativeCoefficients = lowNegativeRangeForChannel.Calculate().Select(p => new Parameter(p.Key, typeof(float), coefLowerNegativeIndexer.Index) { Value = p.Value.ToString() }).ToArray();
                var highPositiveCoefficients = highPositiveRangeForChannel.Calculate().Select(p => new Parameter(p.Key, typeof(float), coefHigherPositiveIndexer.Index) { Value = p.Value.ToString() }).ToArray();
                var highNegativeCoefficients = highNegativeRangeForChannel.Calculate().Select(p => new Parameter(p.Key, typeof(float), coefHigherNegativeIndexer.Index) { Value = p.Value.ToString() }).ToArray();

                // Writes go in the order lower positive, lower negative, higher positive, higher
                // negative; the concatenation is lazy and is enumerated by OpenAndWrite.
                var paramToWrite =
                    lowPositiveCoefficients
                    .Concat(lowNegativeCoefficients)
                    .Concat(highPositiveCoefficients)
                    .Concat(highNegativeCoefficients);

                // The write counts as failed if any returned result is false; throwing stops this
                // step, so coefficients that were already written are not rolled back here.
                if (_communication.OpenAndWrite(paramToWrite).Any(r => r == false))
                {
                    throw new InvalidOperationException(Properties.Resources.Calibration_CannotWriteMultipleParametersRetry);
                }
            }
        }
    }
}
