/*
 * Builds a command block that fits the block buffer. On each pass it orders the commands, asks
 * CalculateNotIncomingCommandsIntoBlock which ones overflow, and removes one reading command,
 * until nothing overflows. Reading commands come from a queue that prefers ones not tied to a
 * fix-writing command. It also derives, from a previous block and a new one, the block of commands
 * to reset.
 */
using Jalmenex.Compiling.OnlineDebugging;

namespace ProgramRelayFBD.DomainLayer.OnlineDebugging;

public sealed class BuildCommandBlockService : IBuildCommandBlockService
{
    private readonly OrderByCommandsCategoryService _orderByCommandsCategoryService;

    public BuildCommandBlockService(
        OrderByCommandsCategoryService orderByCommandsCategoryService)
    {
        _orderByCommandsCategoryService = orderByCommandsCategoryService;
    }

    public CommandBlock Build(
        IEnumerable<IUserProgramCommand> commands,
        CalculateNotIncomingCommandsIntoBlock calculateNotIncomingCommands)
    {
        var commandList = commands.ToList();
        Queue<IUserProgramStackCommand>? readingCommandQueue = null;

        while (true)
        {
            commandList = _orderByCommandsCategoryService.OrderCommands(commandList).ToList();

            var notIncomingCommands = calculateNotIncomingCommands.Calculate(commandList);

            if (!notIncomingCommands.Any())
            {
                break;
            }

            // The queue is built once, from the first list that overflows, and later passes keep
            // dequeuing from that same queue.
            if (readingCommandQueue == null)
            {
                readingCommandQueue = GetReadingCommandQueueForPushing(commandList);
            }

            if (readingCommandQueue.Count == 0)
            {
                // Only reading commands are ever removed; if they run out while commands still
                // overflow, the block cannot be built.
                throw new WritingCommandWasNotAddedToBlockException();
            }

            var nextCommandForPushing = readingCommandQueue.Dequeue();

            commandList.Remove(nextCommandForPushing);
            // Each pass also drops every NopUserProgramCommand before the list is ordered again.
            commandList.RemoveAll(item => item is NopUserProgramCommand);
        }

        return new CommandBlock(commandList);
    }

    public CommandBlock CalculateCommandBlockForReset(
        CommandBlock previousCommandBlock,
        CommandBlock newCommandBlock)
    {
        var blockForReseting = previousCommandBlock
            .SubtractByPinShape(newCommandBlock)
            .SubtractByPinShape(newCommandBlock.OfFixWritingCommands());

        return blockForReseting;
    }

    private static Queue<IUserProgramStackCommand> GetReadingCommandQueueForPushing(
        IEnumerable<IUserProgramCommand> commands)
    {
        var commandList = commands.ToList();
        var fixCommandInstructions = commandList
            .OfType<ProgramStackFixWritingCommand>()
            .Select(item => item.NextInstructionNumber)
            .ToList();

        var readingCommands = commandList
            .Where(command => command is ProgramStackReadingCommand or ProgramStackArrayReadingCommand)
            .Select(readingCommand => readingCommand as IUserProgramStackCommand)
            .ToList();

        // Reading commands whose NextInstructionNumber matches no fix-writing command are queued
        // first; those sharing an instruction number with a fix-writing command are queued last.
        var excludedReadingCommands = readingCommands
            .Where(item => fixCommandInstructions.IndexOf(item.NextInstructionNumber) < 0)
            .ToList();

        IEnumerable<IUserProgramStackCommand> PrioritizeByReadingType(
            IEnumerable<IUserProgramStackCommand> commandsToSort)
        {
            // OrderBy on a bool puts plain reading commands before array reading commands within
            // each group and otherwise keeps their order.
            return commandsToSort
                .OrderBy(command => command is ProgramStackArrayReadingCommand);
        }

        return new Queue<IUserProgramStackCommand>(PrioritizeByReadingType(excludedReadingCommands)
            .Concat(PrioritizeByReadingType(readingCommands.Except(excludedReadingCommands))));
    }
}
