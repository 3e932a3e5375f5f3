/*
 * Picks a name that does not clash with existing names by appending the lowest free numeric suffix
 * to the requested name.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ST
{
    internal class FirstAvailableProgramElementNameGenerator
    {
        public string Generate(string currentName, IEnumerable<string> existedNames)
        {
            // Each existing name containing currentName anywhere, ignoring case, yields its _n
            // suffix, or 0 when it has none; with repeated _n parts the last one counts.
            var numbers = existedNames
                .Select(item => Regex.Match(item, $@"{Regex.Escape(currentName)}(?:_(\d+))*", RegexOptions.Compiled | RegexOptions.IgnoreCase))
                .Where(item => item.Success)
                .Select(item => item.Groups[1].Value == string.Empty ? 0 : System.Convert.ToInt32(item.Groups[1].Value))
                .OrderBy(item => item).ToList();
            if (!numbers.Any())
            {
                return currentName;
            }

            // Takes the smallest non-negative number not yet used: for Motor, Motor_1 and Motor_3
            // the numbers are 0, 1 and 3, so the result is Motor_2; if only Motor exists the
            // result is Motor_1.
            return $"{currentName}_{Enumerable.Range(0, int.MaxValue).First(item => numbers.IndexOf(item) < 0)}";
        }
    }
}
