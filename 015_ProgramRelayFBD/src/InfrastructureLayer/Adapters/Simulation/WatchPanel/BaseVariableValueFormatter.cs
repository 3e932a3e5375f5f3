/*
 * Formats watch-panel values by removing whitespace and then passing the result to the subclass's
 * ApplyFormatting.
 */
using System.Text.RegularExpressions;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Simulation.WatchPanel;

internal abstract class BaseVariableValueFormatter : IVariableValueFormatter
{
    private const char WhiteSpace = ' ';
    private static readonly Regex WhiteSpaceRegex = new Regex(@"\s+");

    public string FormatValue(string value)
    {
        var valueWithoutWhiteSpaces = RemoveWhiteSpaces(value);
        return ApplyFormatting(valueWithoutWhiteSpaces);
    }

    private static string RemoveWhiteSpaces(string value)
    {
        // The regex runs only when a plain space is present, so a value containing tabs but no
        // spaces passes through unchanged.
        if (!value.Contains(WhiteSpace))
        {
            return value;
        }

        return WhiteSpaceRegex.Replace(value, "");
    }

    protected abstract string ApplyFormatting(string value);
}
