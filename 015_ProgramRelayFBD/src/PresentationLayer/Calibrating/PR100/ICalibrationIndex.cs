/*
 * Exposes a single read-only integer index for calibration code.
 */
namespace ProgramRelayFBD.PresentationLayer.Calibrating.PR100;
internal interface ICalibrationIndex
{
    int Index { get; }
}
