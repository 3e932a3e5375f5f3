/*
 * Describes a two-point calibration for one analog sensor type: its unit, reference ranges,
 * selected channels and filter time limits.
 */
using System.ComponentModel;
using System.Reflection;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.PresentationLayer.Calibrating.PR100.Models;

/// <summary>
/// Калибровка входа с датчиком напряжения (0-10 В), тока (4-20 мА) или сопротивления (0-400 Ом)
/// в двух точках.
/// </summary>
internal sealed class SensorCalibrationModel : ICalibrationModel
{
    public SensorCalibrationModel(EnumTypeSensor typeSensor, int channelsCount)
    {
        TypeSensor = typeSensor;
        TotalChannelsCount = channelsCount;
        // Any sensor type other than current and resistance is treated as voltage.
        var (unit, min, max) = typeSensor switch
        {
            EnumTypeSensor.Current => ("мА", 4f, 20f),
            EnumTypeSensor.Resistance => (Resources.OhmUnit, 0f, 400f),
            _ => (Resources.VoltUnit, 0f, 10f)
        };
        // Each point accepts a tenth of the full range at its own end. For current, step is (20 -
        // 4) / 10 = 1.6, so the low point allows 4 to 5.6 and the high point allows 18.4 to 20.
        var step = (max - min) / 10;
        CalibrationPoints = new[]
        {
            new CalibrationPoint(min, string.Format(Resources.Calibration_MinPointUnitTemplate, unit), new RangeValidator(min, min + step),
                string.Format(Resources.Calibration_MinPointTooltipWithRange, min, min + step, unit), string.Empty),
            new CalibrationPoint(max, string.Format(Resources.Calibration_MaxPointUnitTemplate, unit), new RangeValidator(max - step, max),
                string.Format(Resources.Calibration_MaxPointTooltipWithRange, max - step, max, unit), string.Empty)
        };
    }

    public EnumTypeSensor TypeSensor { get; }

    public IEnumerable<CalibrationPoint> CalibrationPoints { get; }

    public IEnumerable<int> SelectedChannels { get; set; } = Enumerable.Empty<int>();

    public int TotalChannelsCount { get; }

    /// <summary>
    /// Filter time defaults to 1, within the limits 0.1 to 60.
    /// </summary>
    public float FilterTime { get; set; } = 1;

    public float FilterMaxValue => 60;

    public float FilterMinValue => 0.1f;

    public override string ToString()
    {
        // Shows the Description attribute of the sensor type's enum field, or the enum name if the
        // field has none.
        return typeof(EnumTypeSensor).GetField(TypeSensor.ToString()).GetCustomAttribute<DescriptionAttribute>()?.Description ?? TypeSensor.ToString();
    }
}
