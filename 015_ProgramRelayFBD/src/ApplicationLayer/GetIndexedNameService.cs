/*
 * Builds a name from a base name plus the lowest index that no existing name already uses with
 * that base.
 */
using System.Text.RegularExpressions;

namespace ProgramRelayFBD.ApplicationLayer;

public sealed class GetIndexedNameService
{
    public string Get(IEnumerable<string> names, string baseName)
    {
        // Index 0 means the bare base is free; e.g. names "Sheet" and "Sheet-1" give "Sheet-2",
        // and no matches at all give "Sheet".
        var worksheetIndexNumber = FindFreeIndexInNames(names, baseName);
        return worksheetIndexNumber != 0
            ? $"{baseName}-{worksheetIndexNumber}"
            : baseName;
    }

    // https://ru.stackoverflow.com/questions/999056/%D0%97%D0%B0%D0%BC%D0%B5%D0%BD%D0%B0-%D0%A1-%D0%BD%D0%B0-%E2%80%8E-%D0%B2-regex "(?<!\\w){names}(?!\\w)\s*-\s*(\d*)|(?<!\\w){names}(?!\\w)"
    private static int FindFreeIndexInNames(IEnumerable<string> names, string baseName, int startIndex = default)
    {
        const int max = 99999;
        var escapedBaseName = Regex.Escape(baseName);
        // Each whole-word match yields its number after the dash, or 0 when no digits follow, so
        // the bare base counts as index 0; "MySheet" does not match the base "Sheet".
        var indexes = names
            .SelectMany(n =>
                Regex.Matches(n, $@"(?<!\w){escapedBaseName}(?!\w)\s*-\s*(\d*)|(?<!\w){escapedBaseName}(?!\w)",
                    RegexOptions.Compiled).Cast<Match>())
            .Select(item => int.TryParse(item.Groups[1].Value, out var number) ? number : 0)
            .OrderBy(item => item)
            .ToList();

        // Throws InvalidOperationException when every index from startIndex up to 99998 is taken.
        for (var i = startIndex; i < max; i++)
        {
            if (indexes.IndexOf(i) >= 0)
            {
                continue;
            }
            return i;
        }
        throw new InvalidOperationException();
    }
}
