/*
 * Normalizes unsigned integer text, so "007" becomes "7"; negative, out-of-range or non-numeric
 * text is returned unchanged.
 */
namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Simulation.WatchPanel;

internal class UintValueFormatter : BaseVariableValueFormatter
{
    protected override string ApplyFormatting(string value)
    {
        uint parsedValue;
        var parsingSuccess = uint.TryParse(value, out parsedValue);

        if (!parsingSuccess)
        {
            return value;
        }

        return parsedValue.ToString();
    }
}
