/*
 * Builds one CommandBlock from a sequence of user program commands. It receives a
 * CalculateNotIncomingCommandsIntoBlock value, passed along with the commands, that deals with
 * commands not placed in the block.
 */
using System.Collections.Generic;
using Jalmenex.Compiling.OnlineDebugging;

namespace ProgramRelayFBD.DomainLayer.OnlineDebugging;

public interface IBuildCommandBlockService
{
    CommandBlock Build(
        IEnumerable<IUserProgramCommand> commands,
        CalculateNotIncomingCommandsIntoBlock calculateNotIncomingCommands);
}
