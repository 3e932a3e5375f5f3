/*
 * Command message asking to stop observing usages of the function with the given identifier.
 */
using CommandProcessor;
using System;

namespace STContext.Messages.Commands {
    /// <summary>
    /// End observing function usages command request
    /// </summary>
    public class EndObserveFunctionUsagesCommand : Command {
        #region interface
        public Guid FunctionId { get; }

        public EndObserveFunctionUsagesCommand(Guid functionId) {
            // The identifier is stored as is, with no validation.
            FunctionId = functionId;
        }
        #endregion interface
    }
}
