/*
 * Compile request carrying a single integer, the first free function block instance id, stored
 * without any range check.
 */
using CommandProcessor;

namespace STContext.Messages.Commands
{
    public class CompileProgramCommand : Command
    {
        public int FirstAvailableFunctionBlockInstanceId { get; }

        public CompileProgramCommand(int firstAvailableFunctionBlockInstanceId)
        {
            this.FirstAvailableFunctionBlockInstanceId = firstAvailableFunctionBlockInstanceId;
        }
    }
}
