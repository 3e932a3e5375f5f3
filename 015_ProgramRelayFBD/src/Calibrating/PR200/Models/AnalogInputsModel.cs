using ProgramRelayFBD.PresentationLayer.Calibrating.PRMx3;

namespace ProgramRelayFBD.Calibrating.PR200.Models;

/// <summary>
/// Что задано для калибровки аналоговых входов: тип датчика, каналы, эталонные значения точек,
/// фильтр и доп. резистор; и что измерено: сырые значения каналов в точках и записанные
/// коэффициенты.
/// </summary>
public class AnalogInputsModel
{
    public AnalogInputsModel(CalibratingDataModel data, IPrmInputsCalibrationSettings settings)
    {
        Data = data ?? throw new ArgumentNullException(nameof(data));
        Settings = settings ?? throw new ArgumentNullException(nameof(settings));
        Reset();
    }

    public CalibratingDataModel Data { get; }

    public IPrmInputsCalibrationSettings Settings { get; }

    public EnumTypeSensor TypeSensor { get; set; } = EnumTypeSensor.Voltage;

    public int[] Channels { get; set; } = new int[0];

    public CalibrationValueGroup Signals { get; set; }

    public double TimeFilter { get; set; }

    public double AdditionalResistor { get; set; }

    /// <summary>
    /// Сырые значения каналов в точках измерения.
    /// </summary>
    public Dictionary<int, Dictionary<MeasurementPointType, float>> Measured { get; } = new();

    /// <summary>
    /// Записанные в прибор коэффициенты каналов.
    /// </summary>
    public Dictionary<int, (double Gain, double Offset)> Coefficients { get; } = new();

    /// <summary>
    /// Точки, в которых измеряется вход, по порядку; последняя завершает калибровку.
    /// </summary>
    public virtual IEnumerable<MeasurementPointType> Points
    {
        get
        {
            yield return MeasurementPointType.Minimum;
            yield return MeasurementPointType.Middle;
            yield return MeasurementPointType.Maximum;
        }
    }

    /// <summary>
    /// Значения по умолчанию для текущего типа датчика; измеренное забывается.
    /// </summary>
    public void Reset()
    {
        Signals = Settings.InputCalibrationPointsDefaultValues(TypeSensor);
        TimeFilter = Settings.DefaultFilterValue(TypeSensor);
        AdditionalResistor = Settings.AdditionalResistorDefaultValue;
        Measured.Clear();
        Coefficients.Clear();
    }
}
