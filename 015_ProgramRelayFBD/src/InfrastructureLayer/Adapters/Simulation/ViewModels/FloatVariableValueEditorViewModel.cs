/*
 * Edits a float value and accepts the texts ∞, -∞ and NaN alongside ordinary numbers.
 */
using System;
using System.Globalization;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Validation;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Simulation.ViewModels;

internal sealed class FloatVariableValueEditorViewModel : VariableValueEditorViewModel
{
    private const string NaN = "NaN";

    private float _value;

    public FloatVariableValueEditorViewModel(IValueValidator validator, object value) : base(validator)
    {
        // NaN is shown as the literal text NaN so it parses back. The setter parses only when
        // validation succeeds, while the explicit call below parses regardless.
        UserInput = value is float floatValue && float.IsNaN(floatValue) ? NaN : value.ToString();
        UpdateValueByParsing(UserInput);
    }

    public override object Value => _value;

    protected override void UpdateValueByParsing(string value)
    {
        var normalized = value.Trim();

        switch (normalized)
        {
            case "∞":
                _value = float.PositiveInfinity;
                break;
            case "-∞":
                _value = float.NegativeInfinity;
                break;
            case NaN:
                _value = float.NaN;
                break;
            default:
                // Commas become points and invariant culture is used, so "1,5" and "1.5" both give
                // 1.5; text that cannot be parsed throws FormatException.
                _value = float.Parse(
                    normalized.Replace(',', '.'),
                    NumberStyles.Any,
                    CultureInfo.InvariantCulture);
                break;
        }
    }
}
