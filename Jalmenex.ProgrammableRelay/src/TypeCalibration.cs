/*
 * Names the calibration kinds and states of the device's inputs as enum values numbered from zero
 * in the order listed, so a member inserted above shifts every later value.
 */
namespace Jalmenex.ProgrammableRelay
{
    /// <summary>
    /// How the inputs of the device are calibrated.
    /// </summary>
    public enum TypeCalibration
    {
        NotCalibrating,
        Binary,
        Calibrated,
        CalibratedBinary,
        CalibratedMx3,
        Calibrating,
        CalibratingPR102_Mx4b,
        CalibrationNotFoundUpdateFirmware,
        DAT,
        DATConducting,
        DatCalibrating,
        DatFileCalibrating,
        DatFileConductCalibrating,
        ElementCalibrating,
        OldDeviceDAT,
        PRM,
        SelectingAndWriting,
        UnsupporedCalibrate,
        UsoCalibrating,

        /// <summary>
        /// None has the same value as NotCalibrating, so the two names compare equal.
        /// </summary>
        None = NotCalibrating
    }
}
