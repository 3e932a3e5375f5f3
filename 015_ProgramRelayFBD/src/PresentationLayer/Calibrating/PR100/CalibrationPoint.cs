using ProgramRelayFBD.PresentationLayer.Calibrating.PR100.Models;

namespace ProgramRelayFBD.PresentationLayer.Calibrating.PR100;

/// <summary>
/// Точка калибровки входа: эталонное значение по умолчанию, его единица, допустимый диапазон,
/// подсказка и описание диапазона сопротивлений, к которому точка относится.
/// </summary>
public sealed class CalibrationPoint
{
    public CalibrationPoint(float defaultValue, string unit, RangeValidator validator, string tooltip, string resistanceDescription)
    {
        DefaultValue = defaultValue;
        Unit = unit;
        Validator = validator;
        Tooltip = tooltip;
        ResistanceDescription = resistanceDescription;
    }

    public float DefaultValue { get; }

    public string Unit { get; }

    public RangeValidator Validator { get; }

    public string Tooltip { get; }

    public string ResistanceDescription { get; }
}
