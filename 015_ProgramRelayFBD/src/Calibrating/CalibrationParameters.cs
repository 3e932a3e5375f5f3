using System.Globalization;
using ProgramRelayFBD.DomainLayer.Interfaces;

namespace ProgramRelayFBD.Calibrating;

/// <summary>
/// Параметры прибора, которые читают и пишут мастера калибровки. Индекс параметра входа - номер
/// канала с нуля; сырое значение читается по индексу измерителя, коэффициенты пишутся по индексу
/// канала.
/// </summary>
internal static class CalibrationParameters
{
    /// <summary>
    /// Тип датчика входа (числа <see cref="EnumTypeSensor"/>).
    /// </summary>
    public static Parameter SensorType(int channel) => new Parameter("in.t", typeof(int), channel);

    /// <summary>
    /// Режим аналогового входа.
    /// </summary>
    public static Parameter SensorMode(int channel) => new Parameter("in.m", typeof(int), channel);

    /// <summary>
    /// Постоянная времени фильтра входа, с.
    /// </summary>
    public static Parameter FilterTime(int channel) => new Parameter("in.fd", typeof(float), channel);

    /// <summary>
    /// Дополнительный резистор входа, Ом.
    /// </summary>
    public static Parameter Resistor(int channel) => new Parameter("in.rs", typeof(float), channel);

    /// <summary>
    /// Сырое значение, которое измеряет вход.
    /// </summary>
    public static Parameter RawInput(int index) => new Parameter("in.raw", typeof(float), index);

    /// <summary>
    /// Коэффициенты входа: значение = in.k * сырое + in.b.
    /// </summary>
    public static Parameter InputGain(int channel) => new Parameter("in.k", typeof(float), channel);

    public static Parameter InputOffset(int channel) => new Parameter("in.b", typeof(float), channel);

    /// <summary>
    /// Значение, которое выход выдает при калибровке.
    /// </summary>
    public static Parameter OutputValue(int channel) => new Parameter("out.v", typeof(float), channel);

    /// <summary>
    /// Коэффициенты выхода: выдаваемое = out.k * заданное + out.b.
    /// </summary>
    public static Parameter OutputGain(int channel) => new Parameter("out.k", typeof(float), channel);

    public static Parameter OutputOffset(int channel) => new Parameter("out.b", typeof(float), channel);

    public static Parameter WithValue(this Parameter parameter, double value)
    {
        parameter.Value = value.ToString(CultureInfo.InvariantCulture);
        return parameter;
    }

    public static float ReadFloat(this IParametersCommunication communication, Parameter parameter)
    {
        if (!communication.OpenAndRead(parameter))
            throw new InvalidOperationException(parameter.Error);
        return float.Parse(parameter.Value, NumberStyles.Float, CultureInfo.InvariantCulture);
    }

    public static void Write(this IParametersCommunication communication, Parameter parameter)
    {
        if (!communication.OpenAndWrite(parameter))
            throw new InvalidOperationException(parameter.Error);
    }

    /// <summary>
    /// Прямая по методу наименьших квадратов через точки (сырое, эталон); по одной точке прямая
    /// идет через ноль.
    /// </summary>
    public static (double Gain, double Offset) FitLine(IList<(double Raw, double Reference)> points)
    {
        if (points.Count == 1)
            return (points[0].Reference / points[0].Raw, 0);

        var meanRaw = points.Average(p => p.Raw);
        var meanReference = points.Average(p => p.Reference);
        var gain = points.Sum(p => (p.Raw - meanRaw) * (p.Reference - meanReference))
                   / points.Sum(p => (p.Raw - meanRaw) * (p.Raw - meanRaw));
        return (gain, meanReference - gain * meanRaw);
    }
}
