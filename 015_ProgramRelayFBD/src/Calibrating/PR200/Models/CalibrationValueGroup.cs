/*
 * Holds the three reference values of one calibration and returns them by measurement point
 * through the indexer.
 */
namespace ProgramRelayFBD.Calibrating.PR200.Models;

/// <summary>
/// Значения сигнала в точках калибровки: минимум, середина и максимум.
/// </summary>
public sealed class CalibrationValueGroup
{
    public CalibrationValueGroup(double min, double mid, double max)
    {
        Min = min;
        Mid = mid;
        Max = max;
    }

    public double Min { get; }

    public double Mid { get; }

    public double Max { get; }

    /// <summary>
    /// Any point other than Minimum or Middle reads Max.
    /// </summary>
    public double this[MeasurementPointType point] => point switch
    {
        MeasurementPointType.Minimum => Min,
        MeasurementPointType.Middle => Mid,
        _ => Max
    };
}
