using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.PresentationLayer.Calibrating.PRMx3;

namespace ProgramRelayFBD.Calibrating.PR200.Models;

/// <summary>
/// Калибровка одного аналогового входа: настраивает вход, измеряет его сырое значение в точках и
/// пишет коэффициенты прямой, проходящей через измеренные точки.
/// </summary>
public sealed class PrmInputsCalibrationManager
{
    private readonly AnalogInputsModel _model;
    private readonly IPrmInputsCalibrationSettings _settings;
    private readonly int _channel;

    public PrmInputsCalibrationManager(AnalogInputsModel model, IPrmInputsCalibrationSettings settings, int channel)
    {
        _model = model;
        _settings = settings;
        _channel = channel;
    }

    public int Channel => _channel;

    /// <summary>
    /// Пишет входу тип датчика, фильтр и, для датчика сопротивления, доп. резистор.
    /// </summary>
    public void Prepare(IParametersCommunication device)
    {
        device.Write(CalibrationParameters.SensorType(_channel).WithValue(_settings.SignalTypeValue(_model.TypeSensor)));
        device.Write(CalibrationParameters.FilterTime(_channel).WithValue(_model.TimeFilter));
        if (_model.TypeSensor == EnumTypeSensor.Resistance)
            device.Write(CalibrationParameters.Resistor(_channel).WithValue(_model.AdditionalResistor));
    }

    public void Measure(IParametersCommunication device, MeasurementPointType point)
    {
        var raw = device.ReadFloat(CalibrationParameters.RawInput(_channel));
        if (!_model.Measured.TryGetValue(_channel, out var values))
            _model.Measured[_channel] = values = new Dictionary<MeasurementPointType, float>();
        values[point] = raw;
    }

    /// <summary>
    /// Считает коэффициенты по измеренным точкам и эталонам модели и пишет их в прибор.
    /// </summary>
    public void WriteCoefficients(IParametersCommunication device)
    {
        var points = _model.Measured[_channel]
            .Select(item => ((double)item.Value, _model.Signals[item.Key]))
            .ToList();
        var line = CalibrationParameters.FitLine(points);
        if (double.IsNaN(line.Gain) || double.IsInfinity(line.Gain))
            throw new InvalidOperationException(string.Format(Properties.Resources.String367, _channel + 1, line.Gain));
        device.Write(CalibrationParameters.InputGain(_channel).WithValue(line.Gain));
        device.Write(CalibrationParameters.InputOffset(_channel).WithValue(line.Offset));
        _model.Coefficients[_channel] = line;
    }

    /// <summary>
    /// Возвращает входу тип датчика и фильтр, прочитанные до калибровки (группа "pou").
    /// </summary>
    public void Restore(IParametersCommunication device)
    {
        var saved = _model.Data.Parameters["pou"].Where(p => p.Index == _channel && p.Value != null);
        foreach (var parameter in saved)
            device.Write(parameter);
    }
}
