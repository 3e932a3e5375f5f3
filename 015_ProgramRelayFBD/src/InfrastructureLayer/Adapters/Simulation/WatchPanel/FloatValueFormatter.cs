/*
 * Rewrites float text in the current culture, passing ∞, -∞ and unparseable text through
 * unchanged.
 */
using System.Globalization;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Simulation.WatchPanel;

internal class FloatValueFormatter : BaseVariableValueFormatter
{
    protected override string ApplyFormatting(string value)
    {
        if (IsInfinity(value))
        {
            return value;
        }

        float parsedValue;
        // Reads either separator in invariant culture but writes in the current culture, so "1.5"
        // is shown as "1,5" under a comma-decimal culture.
        var parsingSuccess = float.TryParse(value.Replace(",", "."),
                                            NumberStyles.Float,
                                            CultureInfo.InvariantCulture,
                                            out parsedValue);

        if (!parsingSuccess)
        {
            return value;
        }

        return parsedValue.ToString(CultureInfo.CurrentCulture);
    }

    private static bool IsInfinity(string value)
    {
        return value.Equals("∞") || value.Equals("-∞");
    }
}
