/*
 * Calibrates one analog output at a time. SetPointA and SetPointB make the agent output the two
 * references, the user types in what was measured, and Apply parses those values and passes them
 * to the agent, which fits and writes the gain and offset. Channel is zero-based, and the prompt
 * shows it plus one.
 */
using System.Globalization;
using ProgramRelayFBD.Calibrating.PR200.Models;
using ProgramRelayFBD.PresentationLayer.Calibrating.PRMx3;

namespace ProgramRelayFBD.Calibrating.PR200.Presenters;

/// <summary>
/// Калибровка одного аналогового выхода по двум эталонам: выход выдает A, затем B, пользователь
/// вводит намеренное, и пишутся коэффициенты.
/// </summary>
public sealed class AnalogOutputsPresenter
{
    private readonly AnalogOutputsAgent _agent;

    public AnalogOutputsPresenter(AnalogOutputsAgent agent)
    {
        _agent = agent;
    }

    public int ChannelCount => _agent.ChannelCount;

    public int Channel { get; set; }

    public CalibrationOutputType OutputType
    {
        get => _agent.OutputType;
        set => _agent.OutputType = value;
    }

    public string MeasuredA { get; set; }

    public string MeasuredB { get; set; }

    public string GetPointText(bool isPointA)
    {
        var unit = OutputType == CalibrationOutputType.Current ? "мА" : Properties.Resources.VoltUnit;
        // The reference shown comes from the agent, so it follows the current OutputType. For
        // example, voltage gives 1 and 9 V with this class's own settings.
        return string.Format("Выход {0} выдает {1} {2}: введите намеренное значение", Channel + 1, isPointA ? _agent.ReferenceA : _agent.ReferenceB, unit);
    }

    public void SetPointA() => _agent.SetOutput(Channel, _agent.ReferenceA);

    public void SetPointB() => _agent.SetOutput(Channel, _agent.ReferenceB);

    /// <summary>
    /// Пишет коэффициенты выхода; неверное или выходящее за диапазон значение выхода не
    /// принимается.
    /// </summary>
    public (double Gain, double Offset) Apply()
    {
        // Measured values may overshoot the range by half. For example, the limit is 30 for
        // current and 15 for voltage.
        var top = _agent.Settings.MaxValue(OutputType) * 1.5;
        // Equal values are rejected because two points with the same measured value cannot define
        // a line.
        if (!TryParse(MeasuredA, top, out var a) || !TryParse(MeasuredB, top, out var b) || a == b)
            throw new InvalidOperationException(string.Format("Намеренные значения должны быть разными и от 0 до {0}", top));
        return _agent.WriteCoefficients(Channel, a, b);
    }

    private static bool TryParse(string text, double max, out double value)
    {
        // Zero and the limit are both accepted. A comma decimal separator is treated as a dot.
        return double.TryParse((text ?? string.Empty).Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out value)
               && value >= 0 && value <= max;
    }
}
