/*
 * Wraps the compiled functions from a compile-all command as a command result.
 */
using System.Collections.Generic;
using System.Linq;

using CommandProcessor;

namespace STContext.Messages.CommandResults {
    /// <summary>
    /// Compile all functions command handler execution result
    /// </summary>
    public class CompileAllFunctionsResult : CommandResult {
        #region interface
        public CompiledFunction[] Functions{ get; }

        public CompileAllFunctionsResult(IEnumerable<CompiledFunction> functions) {
            // ToArray runs any lazy sequence once here; a null sequence throws
            // ArgumentNullException.
            Functions = functions.ToArray();
        }
        #endregion interface
   }
}
