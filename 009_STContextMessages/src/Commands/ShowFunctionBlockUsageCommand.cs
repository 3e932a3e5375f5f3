/*
 * Command carrying one usage location of a function block, stored by reference.
 */
using CommandProcessor;

namespace STContext.Messages.Commands
{
    public class ShowFunctionBlockUsageCommand : Command
    {
        public CompilationUnitUsage Usage { get; }

        public ShowFunctionBlockUsageCommand(CompilationUnitUsage usage)
        {
            Usage = usage;
        }
    }
}
