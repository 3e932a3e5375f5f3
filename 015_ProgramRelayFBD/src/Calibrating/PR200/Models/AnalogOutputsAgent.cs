using ProgramRelayFBD.PresentationLayer.Calibrating.PRMx3;

namespace ProgramRelayFBD.Calibrating.PR200.Models;

/// <summary>
/// Калибровка аналоговых выходов: выход выдает эталоны A и B, пользователь вводит то, что
/// намерил, и по двум точкам пишутся коэффициенты выхода.
/// </summary>
public sealed class AnalogOutputsAgent
{
    private readonly CalibratingDataModel _model;
    private readonly Device _device;

    public AnalogOutputsAgent(CalibratingDataModel model, Device device, IPrmOutputsCalibrationSettings settings)
    {
        _model = model;
        _device = device;
        Settings = settings;
    }

    public IPrmOutputsCalibrationSettings Settings { get; }

    public int ChannelCount => Settings.MaxChannelNumber;

    public CalibrationOutputType OutputType { get; set; }

    /// <summary>
    /// Эталоны A и B - доли наибольшего значения выхода его типа.
    /// </summary>
    public double ReferenceA => Settings.CalibrationPointA * Settings.MaxValue(OutputType);

    public double ReferenceB => Settings.CalibrationPointB * Settings.MaxValue(OutputType);

    /// <summary>
    /// Выдает на выход значение и ждет, пока оно установится.
    /// </summary>
    public void SetOutput(int channel, double value)
    {
        _device.Write(CalibrationParameters.OutputValue(channel).WithValue(value));
        Thread.Sleep(Settings.OutputDelay);
    }

    /// <summary>
    /// Пишет коэффициенты, с которыми выход даст эталон: measuredA и measuredB - то, что
    /// намерено при выдаче эталонов A и B.
    /// </summary>
    public (double Gain, double Offset) WriteCoefficients(int channel, double measuredA, double measuredB)
    {
        var line = CalibrationParameters.FitLine(new List<(double, double)>
        {
            (measuredA, ReferenceA),
            (measuredB, ReferenceB)
        });
        if (double.IsNaN(line.Gain) || double.IsInfinity(line.Gain))
            throw new InvalidOperationException(string.Format(Properties.Resources.String367, channel + 1, line.Gain));
        _device.Write(CalibrationParameters.OutputGain(channel).WithValue(line.Gain));
        _device.Write(CalibrationParameters.OutputOffset(channel).WithValue(line.Offset));
        return line;
    }

    public string DeviceName => _model.GetDeviceDescription().Name;
}
