/*
 * Converts between float values and text for editable fields. Parsing accepts fixed infinity and
 * NaN spellings, numbers in the current culture, and numbers written with a comma decimal
 * separator. Formatting uses the given culture's symbols.
 */
using System.Globalization;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Converters;

internal sealed class FloatStringConverter : IFloatStringConverter
{
    private const string PositiveInfinitySymbol = "∞";
    private const string NegativeInfinitySymbol = "-∞";
    private const string NaN = "NaN";

    public bool TryConvertFromString(string value, out float result)
    {
        result = 0;
        if (string.IsNullOrWhiteSpace(value))
            return false;

        // Special spellings are compared exactly, case included, after only surrounding whitespace
        // is removed.
        var cleared = value.Trim();

        switch (cleared)
        {
            case PositiveInfinitySymbol:
            case "Infinity":
                result = float.PositiveInfinity;
                return true;
            case NegativeInfinitySymbol:
            case "-Infinity":
                result = float.NegativeInfinity;
                return true;
            case NaN:
                result = float.NaN;
                return true;
        }

        // When parsing fails, TryParse resets result to 0, so a false return from the method
        // always leaves 0.
        if (float.TryParse(cleared, NumberStyles.Float, CultureInfo.CurrentCulture, out result))
            return true;

        // This is the fallback: commas become dots and the text is parsed invariantly. For
        // example, "1,5" fails under a culture with a dot separator, because NumberStyles.Float
        // allows no group separators, and then parses here as 1.5.
        var replaced = cleared.Replace(',', '.');
        return float.TryParse(replaced, NumberStyles.Float, CultureInfo.InvariantCulture, out result);
    }

    public string ConvertToString(float value, CultureInfo culture)
    {
        if (float.IsPositiveInfinity(value))
            return culture.NumberFormat.PositiveInfinitySymbol;

        if (float.IsNegativeInfinity(value))
            return culture.NumberFormat.NegativeSign + culture.NumberFormat.PositiveInfinitySymbol;

        if (float.IsNaN(value))
            return NaN;

        return value.ToString(culture);
    }
}
