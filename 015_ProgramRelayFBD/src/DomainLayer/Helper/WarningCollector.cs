/*
 * Gathers warnings in one static list shared across the process. Add skips exact duplicates, Clear
 * empties the list, and Get joins the warnings, numbering each one when there is more than one.
 */
namespace ProgramRelayFBD.DomainLayer.Helper
{
    using System.Collections.Generic;
    using System.Linq;

    public sealed class WarningCollector
    {
        private static readonly List<string> _warnings = new List<string>();

        public static void Clear()
        {
            _warnings.Clear();
        }

        public static string Get(string separator)
        {
            switch (_warnings.Count)
            {
                case 0:
                    return string.Empty;
                case 1:
                    return _warnings[0];
                default:
                    var ix = 1;
                    // Example: "a" and "b" joined with "; " give "1. a; 2. b".
                    return string.Join(separator, _warnings.Select(item => $"{ix++}. {item}").ToArray());
            }
        }

        public static void Add(string warning)
        {
            if (_warnings.IndexOf(warning) < 0)
            {
                _warnings.Add(warning);
            }
        }
    }
}
