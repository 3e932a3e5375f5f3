namespace ProgramRelayFBD.PresentationLayer.Calibrating.PR100.Models;

/// <summary>
/// Допустимый диапазон значения точки калибровки, границы входят в диапазон.
/// </summary>
public sealed class RangeValidator
{
    public RangeValidator(float min, float max)
    {
        Min = min;
        Max = max;
    }

    public float Min { get; }

    public float Max { get; }

    public bool IsValid(float value)
    {
        return value >= Min && value <= Max;
    }
}
