/*
 * Wraps the function usages found by a usages query as a command result.
 */
using System.Collections.Generic;
using System.Linq;

using CommandProcessor;

namespace STContext.Messages.CommandResults {
    /// <summary>
    /// Function usages command handler execution result
    /// </summary>
    public class GetFunctionUsagesResult : CommandResult {
        #region interface
        public FunctionUsage[] Usages { get; }

        public GetFunctionUsagesResult(IEnumerable<FunctionUsage> usages) {
            // ToArray copies the sequence into a fixed array, detached from the caller's
            // collection.
            Usages = usages.ToArray();
        }
        #endregion interface
	}
}
