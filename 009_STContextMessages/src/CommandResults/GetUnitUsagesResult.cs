/*
 * Returns a set of unit usages, copied into an array once so the source sequence is enumerated
 * once.
 */
using CommandProcessor;
using System.Collections.Generic;
using System.Linq;

namespace STContext.Messages.CommandResults
{
    public class GetUnitUsagesResult : CommandResult
    {
        public CompilationUnitUsage[] Usages { get; }

        public GetUnitUsagesResult(IEnumerable<CompilationUnitUsage> usages)
        {
            Usages = usages.ToArray();
        }
    }
}
