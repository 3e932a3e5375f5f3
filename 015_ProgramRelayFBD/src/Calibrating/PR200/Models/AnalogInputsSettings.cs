/*
 * Holds the limits and defaults that the input calibration pages check against and fill in: the
 * top value for each sensor type, the three default reference points, and the ranges for the
 * filter and the extra resistor. Each overload that takes a CalibrationInputType maps it through
 * ToSensor and reuses the EnumTypeSensor version, so the two enums always give the same answers.
 */
using ProgramRelayFBD.PresentationLayer.Calibrating.PRMx3;

namespace ProgramRelayFBD.Calibrating.PR200.Models;

/// <summary>
/// Границы и значения по умолчанию калибровки аналоговых входов: напряжение 0-10 В, ток 4-20 мА,
/// сопротивление 0-400 Ом.
/// </summary>
public class AnalogInputsSettings : IPrmInputsCalibrationSettings
{
    /// <summary>
    /// The channel count given here is what the setup page uses as its number of input rows.
    /// </summary>
    public AnalogInputsSettings(int channelCount)
    {
        MaxChannelNumber = channelCount;
    }

    public int MaxChannelNumber { get; }

    public int MaxType => 3;

    public double MinFilter => 0.1;

    public double MaxFilter => 60;

    public double AdditionalResistorDefaultValue => 0;

    public double AdditionalResistorMaxValue => 1000;

    public double AdditionalResistorMinValue => 0;

    /// <summary>
    /// Сколько постоянных времени фильтра ждать перед измерением.
    /// </summary>
    public double FilterTimeout => 3;

    /// <summary>
    /// The type is ignored, so every sensor type gets a 1 s default filter.
    /// </summary>
    public double DefaultFilterValue(EnumTypeSensor type) => 1;

    public double MaxValue(CalibrationInputType type) => MaxValue(ToSensor(type));

    /// <summary>
    /// This is the upper bound Validate applies to every reference point. For example, Current
    /// gives 20, Resistance gives 400, and Voltage or any other value gives 10.
    /// </summary>
    public double MaxValue(EnumTypeSensor type) => type switch
    {
        EnumTypeSensor.Current => 20,
        EnumTypeSensor.Resistance => 400,
        _ => 10
    };

    public CalibrationValueGroup InputCalibrationPointsDefaultValues(CalibrationInputType type) => InputCalibrationPointsDefaultValues(ToSensor(type));

    /// <summary>
    /// The three values follow the Minimum, Middle, Maximum order of the model's Points. For
    /// example, Current gives 4, 12 and 20.
    /// </summary>
    public CalibrationValueGroup InputCalibrationPointsDefaultValues(EnumTypeSensor type) => type switch
    {
        EnumTypeSensor.Current => new CalibrationValueGroup(4, 12, 20),
        EnumTypeSensor.Resistance => new CalibrationValueGroup(0, 200, 400),
        _ => new CalibrationValueGroup(0, 5, 10)
    };

    /// <summary>
    /// The value written to the device is the enum's underlying number, so renumbering
    /// EnumTypeSensor changes what the device receives.
    /// </summary>
    public int SignalTypeValue(EnumTypeSensor typeSensor) => (int)typeSensor;

    public int SignalTypeValue(CalibrationInputType typeSensor) => SignalTypeValue(ToSensor(typeSensor));

    /// <summary>
    /// Any input type other than Current or Resistance maps to Voltage.
    /// </summary>
    private static EnumTypeSensor ToSensor(CalibrationInputType type) => type switch
    {
        CalibrationInputType.Current => EnumTypeSensor.Current,
        CalibrationInputType.Resistance => EnumTypeSensor.Resistance,
        _ => EnumTypeSensor.Voltage
    };
}
