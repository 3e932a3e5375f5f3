/*
 * Reorders debug commands so that stack commands come first, sorted by instruction number, with
 * NOP commands inserted where the device needs them, and every other command follows. Both methods
 * are lazy iterators, so nothing runs until the result is enumerated, and that includes the null
 * check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalmenex.Compiling.OnlineDebugging;

namespace ProgramRelayFBD.DomainLayer.OnlineDebugging
{
    public class OrderByCommandsCategoryService
    {
        private const uint InstructionMask = 0x7FFF;

        private readonly int _maxInstructionNumber;

        public OrderByCommandsCategoryService(int maxInstructionNumber)
        {
            if (maxInstructionNumber <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(maxInstructionNumber));
            }
            _maxInstructionNumber = maxInstructionNumber;
        }

        public IEnumerable<IUserProgramCommand> OrderCommands(IEnumerable<IUserProgramCommand> commands)
        {
            if (commands == null)
            {
                throw new ArgumentNullException(nameof(commands));
            }

            var commandList = commands.ToList();
            var stackCommands = commandList.OfType<IUserProgramStackCommand>().ToList();

            foreach (var stackCommand in AdaptStackCommandsToDevice(stackCommands))
            {
                yield return stackCommand;
            }

            // Except drops duplicates by default equality, so a non-stack command that appears
            // twice in the input is yielded once.
            var otherCommands = commandList.Except(stackCommands);
            foreach (var otherCommand in otherCommands)
            {
                yield return otherCommand;
            }
        }

        private IEnumerable<IUserProgramCommand> AdaptStackCommandsToDevice(IEnumerable<IUserProgramStackCommand> commands)
        {
            long currentInstruction = 0;
            IUserProgramStackCommand previousCommand = null;

            // OrderBy is stable, so commands with the same instruction number keep their input
            // order.
            foreach (var command in commands.OrderBy(item => item.NextInstructionNumber))
            {
                // Gaps larger than the maximum step are filled with NOPs. With a maximum of 100
                // and a command at 250, NOPs go to 100 and 200, and the remaining gap of 50 is
                // allowed.
                while (command.NextInstructionNumber - currentInstruction > _maxInstructionNumber)
                {
                    // Masked to 15 bits. Each NOP targets the next step of _maxInstructionNumber.
                    currentInstruction += _maxInstructionNumber;
                    var instruction = (uint)(currentInstruction & InstructionMask);
                    yield return new NopUserProgramCommand(instruction);
                }

                // An array stack command is preceded by a NOP at its own instruction number,
                // unless the previous command in sorted order already had that same number.
                if (command is IUserProgramArrayStackCommand arrayCommand
                    && (previousCommand == null || arrayCommand.NextInstructionNumber != previousCommand.NextInstructionNumber))
                {
                    yield return new NopUserProgramCommand((uint)arrayCommand.NextInstructionNumber & InstructionMask);
                }

                currentInstruction = command.NextInstructionNumber;
                previousCommand = command;
                yield return command;
            }
        }
    }
}
