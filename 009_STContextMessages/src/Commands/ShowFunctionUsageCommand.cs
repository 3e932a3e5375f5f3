/*
 * Command carrying one usage location of a function, stored by reference.
 */
using CommandProcessor;

namespace STContext.Messages.Commands
{
    public class ShowFunctionUsageCommand : Command
    {
        public CompilationUnitUsage Usage { get; }

        public ShowFunctionUsageCommand(CompilationUnitUsage usage)
        {
            Usage = usage;
        }
    }
}
