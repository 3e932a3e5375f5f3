/*
 * Exposes a single read-only integer index, like ICalibrationIndex.
 */
namespace ProgramRelayFBD.PresentationLayer.Calibrating.PR100;
internal interface IInputIndexer
{
    int Index { get; }
}
