using CommandProcessor;

namespace STContext.Messages.Commands {
    /// <summary>
    /// Compile all functions command request
    /// </summary>
    public class CompileAllFunctionsCommand : Command {
    }
}
