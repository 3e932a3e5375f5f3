/*
 * Scans a command sequence for stack-writing commands that are directly followed by reading
 * commands sharing their next instruction number, and maps each such writer to that run of
 * readers. Writers with no such run are left out.
 */
using System.Collections.Generic;
using System.Linq;
using Jalmenex.Compiling.OnlineDebugging;

namespace ProgramRelayFBD.DomainLayer.OnlineDebugging
{
    public sealed class FindReadingCommandsFollowingWritingCommandWithSameInstructions
    {
        public IDictionary<IUserProgramStackWritingCommand, List<IUserProgramReadStackCommand>> Find(
            IEnumerable<IUserProgramStackCommand> commands)
        {
            var result = new Dictionary<IUserProgramStackWritingCommand, List<IUserProgramReadStackCommand>>();
            var commandList = commands.ToList();
            var indexOfFirstUserProgramFixWriteStackCommand = -1;
            // Each search starts one past the last position handled, so for [W5, R5, R5, W7, R8]
            // the first pass takes W5 with both reads and jumps past them. It then finds W7, whose
            // R8 differs, so nothing is added.
            while ((indexOfFirstUserProgramFixWriteStackCommand = 
                commandList.FindIndex(indexOfFirstUserProgramFixWriteStackCommand + 1,
                    item => item is IUserProgramStackWritingCommand)) >= 0)
            {
                var fixCommand = (IUserProgramStackWritingCommand)commandList[indexOfFirstUserProgramFixWriteStackCommand];
                var singleReadCommands = commandList.Skip(indexOfFirstUserProgramFixWriteStackCommand + 1)
                    .TakeWhile(item =>
                        item is ProgramStackReadingCommand && item.NextInstructionNumber == fixCommand.NextInstructionNumber).Cast<IUserProgramReadStackCommand>().ToList();
                if (singleReadCommands.Count > 0)
                {
                    // Dictionary.Add throws if the same writing command object appears twice with
                    // reads after it.
                    result.Add(fixCommand, singleReadCommands);
                    indexOfFirstUserProgramFixWriteStackCommand += singleReadCommands.Count;
                }
            }
            return result;
        }
    }
}
