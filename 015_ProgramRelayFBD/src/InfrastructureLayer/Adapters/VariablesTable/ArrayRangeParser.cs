/*
 * Parses text such as "[1..4, 2..3]" into ArrayRange values (1,4) and (2,3), lazily and only when
 * the result is enumerated.
 */
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.VariablesTable;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.VariablesTable
{
    public sealed class ArrayRangeParser : IArrayRangeParser
    {
        public IEnumerable<ArrayRange> ParseRange(string newRange)
        {
            var outersMatch = Regex.Match(newRange, @"^\[\s*(?<ranges>.+?)\s*\]$", RegexOptions.IgnoreCase);
            var innersRaw = outersMatch.Groups["ranges"].Value.Split(',');

            foreach (string inner in innersRaw)
            {
                // Leading spaces are allowed but trailing ones are not, so "1..4 ,2..3" yields
                // nothing. Text without brackets, a non-numeric bound or an int overflow stops
                // parsing at that piece. Ranges parsed before it are still returned.
                var innerMatch = Regex.Match(inner, @"^\s*(?<start>\d+)\.\.(?<end>\d+)$");
                if (!int.TryParse(innerMatch.Groups["start"].Value, out int start) ||
                    !int.TryParse(innerMatch.Groups["end"].Value, out int end))
                {
                    yield break;
                }

                yield return new ArrayRange(start, end);
            }
        }
    }
}
