/*
 * Holds the settings of a CDM calibration run: the calibration points, two channel counts, the
 * channels chosen by the user, and a filter time that starts at 1 within the bounds 0.1 to 60.
 */
namespace ProgramRelayFBD.InfrastructureLayer.PresentationLayer.Calibrating.ConductWithDat.Models
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using ProgramRelayFBD.Properties;
    using ProgramRelayFBD.PresentationLayer.Calibrating.PR100;

    internal sealed class CdmCalibrationModel : ICalibrationModel
    {
        public CdmCalibrationModel(IEnumerable<CalibrationPoint> calibrationPoints, int calibrationChannelsCount, int totalChannels)
        {
            CalibrationPoints = calibrationPoints ?? throw new ArgumentNullException(nameof(calibrationPoints));
            // TotalChannelsCount receives the number of channels being calibrated, while
            // AllAnalogChannelsOnDevice receives the device total, so the two constructor
            // arguments are easy to swap.
            TotalChannelsCount = calibrationChannelsCount;
            AllAnalogChannelsOnDevice = totalChannels;
        }

        public IEnumerable<int> SelectedChannels { get; set; } = Enumerable.Empty<int>();

        public IEnumerable<CalibrationPoint> CalibrationPoints { get; }

        public int TotalChannelsCount { get; }

        public float FilterTime { get; set; } = 1;

        public float FilterMaxValue => 60;

        public float FilterMinValue => (float)0.1;

        public int AllAnalogChannelsOnDevice { get; }

        public override string ToString()
        {
            // The display text is a localized resource string, not derived from any instance data.
            return Resources.Calibration_CdmSignal;
        }
    }
}
