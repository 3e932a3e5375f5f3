/*
 * Lazily yields, in the given order, the commands that overflow a fixed block buffer size as their
 * packed bytes are subtracted one after another.
 */
using Jalmenex.Compiling.OnlineDebugging;

namespace ProgramRelayFBD.DomainLayer.OnlineDebugging;

public sealed class CalculateNotIncomingCommandsIntoBlock
{
    private readonly int _commandBlockBufferSize;

    public CalculateNotIncomingCommandsIntoBlock(int commandBlockBufferSize)
    {
        _commandBlockBufferSize = commandBlockBufferSize;
    }

    public IEnumerable<IUserProgramCommand> Calculate(IEnumerable<IUserProgramCommand> commands)
    {
        var bufferSize = _commandBlockBufferSize;

        foreach (var command in commands)
        {
            var data = command.Pack().ToList();

            if ((bufferSize - data.Count) < 0)
            {
                yield return command;
            }

            // The size is subtracted even for an overflowing command, so with a buffer of 10 and
            // sizes 6, 5, 2, both 5 and 2 are yielded.
            bufferSize -= data.Count;
        }
    }
}
