/*
 * Normalizes 0 or 1 text, so "01" becomes "1"; anything else, such as "2" or "true", is returned
 * as given.
 */
namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Simulation.WatchPanel;

internal class BooleanValueFormatter : BaseVariableValueFormatter
{
    protected override string ApplyFormatting(string value)
    {
        byte parsedValue;
        var parsingSuccess = byte.TryParse(value, out parsedValue);
        if (!parsingSuccess || parsedValue > 1)
        {
            return value;
        }

        return parsedValue.ToString();
    }
}
