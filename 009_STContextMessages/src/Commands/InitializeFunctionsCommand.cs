/*
 * Command message carrying the set of functions to initialize.
 */
using System.Xml.Serialization;
using CommandProcessor;

namespace STContext.Messages.Commands {
    /// <summary>
    /// Initialize functions command request
    /// </summary>
    public class InitializeFunctionsCommand : Command {
        #region interface
        public Function[] Functions { get; }

        public InitializeFunctionsCommand(Function[] functions) {
            // Keeps the caller's array by reference with no copy or null check, unlike the result
            // types' ToArray.
            Functions = functions;
        }
        #endregion interface
    }
}
