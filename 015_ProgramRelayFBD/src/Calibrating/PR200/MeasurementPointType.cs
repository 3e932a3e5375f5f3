namespace ProgramRelayFBD.Calibrating.PR200;

/// <summary>
/// Перечисление типов точек измерения нулевого сигнала
/// </summary>
public enum MeasurementPointType
{
    /// <summary>
    /// Минимум
    /// </summary>
    Minimum,

    /// <summary>
    /// Среднее
    /// </summary>
    Middle,

    /// <summary>
    /// Максимум
    /// </summary>
    Maximum
}
