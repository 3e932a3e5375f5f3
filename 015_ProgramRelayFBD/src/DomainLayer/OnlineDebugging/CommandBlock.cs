/*
 * Keeps a private list of user-program commands for online debugging and builds from it both the
 * outgoing byte fragments and the layout of the returned reading data. The constructor and Pack
 * prepare the commands the same way: reads that follow a write with the same instructions are
 * split out, and the rest are grouped by instruction number. The constructor turns that into data
 * block pointers for a StackReadingDataBlockParser, which UpdatePinShapeValues then feeds with
 * received bytes. Pack turns the groups into fragments no larger than a given size. Filtering
 * methods return new CommandBlock instances and leave this one unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Jalmenex.Compiling.OnlineDebugging;
using Jalmenex.OnlineDebugOpenHost;

using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.DomainLayer.OnlineDebugging
{
    public sealed class CommandBlock : IUserProgramCommandBlock
    {
        /// <summary>
        /// Limit checked by NopUserProgramCommand, whose Pack shifts the number left by one bit so
        /// that it fits a 16-bit word.
        /// </summary>
        public const int MaxInstructionNumber = 32767; // 15 bit

        /// <summary>
        /// Shared instance over no commands, so its parser gets no data block pointers.
        /// </summary>
        public static CommandBlock Empty { get; } = new CommandBlock(Enumerable.Empty<IUserProgramCommand>());

        private readonly List<IUserProgramCommand> _commands;

        private readonly StackReadingDataBlockParser _readingDataBlockParser;

        /// <summary>
        /// Used by both the constructor and Pack, so the two split out the same reads.
        /// </summary>
        private readonly FindReadingCommandsFollowingWritingCommandWithSameInstructions _findReadingCommandsService;

        public CommandBlock(IEnumerable<IUserProgramCommand> commands)
        {
            _commands = commands.ToList();
            _findReadingCommandsService = new FindReadingCommandsFollowingWritingCommandWithSameInstructions();
            // The pointer sequence is lazy and is built from _commands, not from the caller's
            // sequence, so it sees the copied list.
            _readingDataBlockParser = new StackReadingDataBlockParser(
                InitializeDataBlockPointers(_commands, _findReadingCommandsService));
        }

        public bool IsEmpty()
            => _commands.Count is 0;

        public bool HasReadingCommands()
            => _commands.Any(command => command is IUserProgramReadStackCommand);

        /// <summary>
        /// Drops every single-writing command and any NOP whose instruction number held only single
        /// writes. For example, a NOP at instruction 5 where 5 has one single write and nothing
        /// else is dropped; if 5 also has a read, the NOP stays.
        /// </summary>
        public CommandBlock RemoveAllSingleWritingCommands()
        {
            // Maps each NextInstructionNumber to (single-writing count, other count) over stack
            // commands only; NOPs are not stack commands here, so they are not counted.
            var instructionsByNextInstructionNumber =
                _commands
                    .OfType<IUserProgramStackCommand>()
                    .GroupBy(command => command.NextInstructionNumber)
                    .ToDictionary(
                        group => group.Key,
                        group => (
                            group.Count(command => command is ISingleWritingCommand),
                            group.Count(command => command is not ISingleWritingCommand)));

            return new CommandBlock(_commands
                .Where(command
                    => command is not ISingleWritingCommand
                    && !IsEmptyInstructionAfterRemovedWritingCommand(command)));

            // True only for a NOP whose instruction number has at least one single write and no
            // other stack command.
            bool IsEmptyInstructionAfterRemovedWritingCommand(IUserProgramCommand command)
                => command is NopUserProgramCommand nop
                    && instructionsByNextInstructionNumber.TryGetValue(nop.NextInstructionNumber, out var counts)
                    && counts.Item1 > 0
                    && counts.Item2 is 0;
        }

        /// <summary>
        /// Fragments are filled greedily and each carries the byte offset where its data starts.
        /// With a maximum of 10 and chunks of 4, 4 and 3 bytes, the first fragment holds 8 bytes at
        /// offset 0, and the second holds 3 bytes at offset 8.
        /// </summary>
        public IEnumerable<FragmentCommandBlock> Pack(int maxFragmentSize)
        {
            var readingsFollowingWrites = _findReadingCommandsService.Find(_commands.OfType<IUserProgramStackCommand>());
            var commandGroupsWithoutReadingsFollowingWrites
                = GetCommandGroupsWithoutReadingsFollowingWrites(_commands, readingsFollowingWrites);

            int dataOffset = 0;
            var listOfPreparedCommandData = new List<byte>();
            foreach (var commandData in EnumerateCommandsData(commandGroupsWithoutReadingsFollowingWrites))
            {
                // One command's bytes are never split, so a chunk bigger than a whole fragment
                // cannot be sent.
                if (commandData.Count > maxFragmentSize)
                    throw new InvalidOperationException(Resources.FragmentSizeIsTooBig);

                // The fragment is closed before it would go over the limit, and the offset moves
                // forward by its length.
                if (listOfPreparedCommandData.Count + commandData.Count > maxFragmentSize)
                {
                    yield return new FragmentCommandBlock(listOfPreparedCommandData, (ushort)dataOffset);
                    dataOffset += listOfPreparedCommandData.Count;

                    listOfPreparedCommandData.Clear();
                }

                listOfPreparedCommandData.AddRange(commandData);
            }

            // Sends the last partly filled fragment; if there are no commands, nothing is yielded.
            if (listOfPreparedCommandData.Count > 0)
                yield return new FragmentCommandBlock(listOfPreparedCommandData, (ushort)dataOffset);
        }

        public void UpdatePinShapeValues(IEnumerable<byte> data) => _readingDataBlockParser.UpdatePinShapes(data);

        public void GoToAcceptedState()
        {
            foreach (var command in _commands)
            {
                command.GoToAcceptedState();
            }
        }

        /// <summary>
        /// Affects only ProgramStackReadingCommand instances.
        /// </summary>
        public void ResetPinShapeValues()
        {
            foreach (var command in _commands.OfType<ProgramStackReadingCommand>())
            {
                command.ResetPinShapeValue();
            }
        }

        /// <summary>
        /// Except also removes duplicates, so commands that the pin-shape comparer treats as equal
        /// show up only once in the result.
        /// </summary>
        public CommandBlock SubtractByPinShape(CommandBlock other)
            => new CommandBlock(_commands.Except(other._commands, StackCommandComparerByPinShape.Instance));

        public CommandBlock OfFixWritingCommands() => new CommandBlock(_commands.OfType<ProgramStackFixWritingCommand>());

        public CommandBlock OfWritingCommands() => new CommandBlock(_commands.OfType<IUserProgramStackWritingCommand>());

        /// <summary>
        /// First yields a fixed block holding the write's value for each write whose reads follow
        /// it with the same instructions. Then it yields consecutive pointers over the remaining
        /// read groups.
        /// </summary>
        private static IEnumerable<(IDataBlockPointer, ICollection<IUserProgramReadStackCommand>)> InitializeDataBlockPointers(
            IEnumerable<IUserProgramCommand> commands,
            FindReadingCommandsFollowingWritingCommandWithSameInstructions findReadingCommands)
        {
            var commandList = commands.ToList();
            var readingsFollowingWrites = findReadingCommands.Find(commandList.OfType<IUserProgramStackCommand>());
            foreach ((var command, var readCommands) in readingsFollowingWrites)
            {
                yield return (new FixDataBlock(command.GetWritingValue().ToArray()), readCommands);
            }

            int dataOffset = 0;
            var commandGroupsWithoutReadingsFollowingWrites
                = GetCommandGroupsWithoutReadingsFollowingWrites(commandList, readingsFollowingWrites);
            foreach (var group in EnumerateReadCommandGroups(commandGroupsWithoutReadingsFollowingWrites))
            {
                int dataSize = group.First().DataSize;
                // Every read in a group shares one data block, so all of them must have the first
                // one's DataSize.
                if (!AreCommandDataTypesSame(group, dataSize)) throw new InvalidOperationException();

                yield return (new DataBlockPointer(dataOffset, dataSize), group);
                // Blocks are laid end to end: groups of size 2 and then 4 get offsets 0 and 2.
                dataOffset += dataSize;
            }
        }

        /// <summary>
        /// Commands are grouped by instruction number once the reads served by fixed blocks have
        /// been taken out.
        /// </summary>
        private static IEnumerable<IGrouping<IUserProgramCommand, IUserProgramCommand>> GetCommandGroupsWithoutReadingsFollowingWrites(
            IEnumerable<IUserProgramCommand> commands, IDictionary<IUserProgramStackWritingCommand, List<IUserProgramReadStackCommand>> readingsFollowingWrites)
            => commands
                .Except(readingsFollowingWrites.Values.SelectMany(item => item))
                .GroupBy(item => item, StackCommandComparerByInstructionNumber.Instance);

        private static IEnumerable<ICollection<IUserProgramReadStackCommand>> EnumerateReadCommandGroups(
            IEnumerable<IGrouping<IUserProgramCommand, IUserProgramCommand>> groups)
        {
            foreach (var group in groups)
            {
                // An array read gets a block of its own, even when it shares an instruction
                // number.
                if (group.Key is ProgramStackArrayReadingCommand)
                {
                    foreach (var command in group.OfType<ProgramStackArrayReadingCommand>())
                    {
                        yield return new List<IUserProgramReadStackCommand> {command};
                    }

                    continue;
                }

                // A group with no plain reading commands gets no block.
                var list = group.OfType<ProgramStackReadingCommand>().Cast<IUserProgramReadStackCommand>().ToList();
                if (list.Count > 0) yield return list;
            }
        }

        internal static IEnumerable<List<byte>> EnumerateCommandsData(
            IEnumerable<IGrouping<IUserProgramCommand, IUserProgramCommand>> commandGroups)
        {
            foreach (var group in commandGroups)
            {
                // Every array command is packed on its own.
                if (group.Key is IUserProgramArrayStackCommand)
                {
                    foreach (var command in group.OfType<IUserProgramArrayStackCommand>())
                    {
                        yield return command.Pack().ToList();
                    }

                    continue;
                }

                // For other groups only the last command is packed, once for the whole
                // instruction.
                yield return group.Last().Pack().ToList();
            }
        }

        private static bool AreCommandDataTypesSame(
            IEnumerable<IUserProgramReadStackCommand> commands, int dataSize)
            => commands.All(item => item.DataSize == dataSize);
    }
}
