using ProgramRelayFBD.PresentationLayer.Calibrating.PRMx3;

namespace ProgramRelayFBD.Calibrating.PR200.Models;

/// <summary>
/// Калибровка аналоговых выходов: напряжение 0-10 В, ток 4-20 мА; эталоны A и B - 10 и 90 %
/// наибольшего значения.
/// </summary>
public class AnalogOutputsSettings : IPrmOutputsCalibrationSettings
{
    public AnalogOutputsSettings(int channelCount)
    {
        MaxChannelNumber = channelCount;
    }

    public int MaxChannelNumber { get; }

    public int MaxType => 2;

    /// <summary>
    /// Пауза после выдачи значения, мс.
    /// </summary>
    public int OutputDelay => 500;

    public double CalibrationPointA => 0.1;

    public double CalibrationPointB => 0.9;

    public double MaxValue(CalibrationOutputType type) => type == CalibrationOutputType.Current ? 20 : 10;

    public CalibrationValueGroup OutputsCalibrationPointsDefaultValues(CalibrationOutputType type) =>
        type == CalibrationOutputType.Current ? new CalibrationValueGroup(4, 12, 20) : new CalibrationValueGroup(0, 5, 10);
}
