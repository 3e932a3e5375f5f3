/*
 * Keeps the fixed and one-shot array-element write commands for each debug pin shape in a
 * thread-safe map. Each entry is an immutable WritingCommands snapshot that Update replaces whole,
 * so readers never see a half-updated pair. Per-shape getters return the stored lists, and the
 * parameterless getters flatten every shape into a new list. ClearSingleWriteCommands drops
 * one-shot commands with compare-and-swap retries and removes entries that would be left empty.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Jalmenex.Compiling.OnlineDebugging;
using ProgramRelayFBD.DomainLayer.OnlineDebugging;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.OnlineDebugging
{
    /// <inheritdoc />
    public sealed class ArrayElementsWriteCommandsRepository : IArrayElementsWriteCommandsRepository
    {
        /// <summary>
        /// Shared empty result for unknown shapes, also used as the null fallback inside
        /// WritingCommands.
        /// </summary>
        private static readonly IReadOnlyList<IUserProgramCommand> EmptyCommands = Array.Empty<IUserProgramCommand>();
        private readonly ConcurrentDictionary<IOnlineDebugPinShape, WritingCommands> _commandsByShape = new();

        /// <inheritdoc />
        public void Update(IOnlineDebugPinShape pinShape,
            IEnumerable<IUserProgramCommand> fixWriteCommands,
            IEnumerable<IUserProgramCommand> singleWriteCommands)
        {
            if (pinShape is null)
            {
                throw new ArgumentNullException(nameof(pinShape));
            }

            // ToArray copies the sequences now, so later changes to the caller's source do not
            // reach the stored snapshot; null counts as empty.
            var fixCommands = (fixWriteCommands ?? Enumerable.Empty<IUserProgramCommand>()).ToArray();
            var singleCommands = (singleWriteCommands ?? Enumerable.Empty<IUserProgramCommand>()).ToArray();

            // An update with neither kind of command removes the shape instead of storing an empty
            // entry.
            if (fixCommands.Length == 0 && singleCommands.Length == 0)
            {
                _commandsByShape.TryRemove(pinShape, out _);
                return;
            }

            var newWritingCommands = new WritingCommands(fixCommands, singleCommands);
            // Both the add and the update path store the same new snapshot, so any previous
            // commands for this shape are replaced entirely.
            _commandsByShape.AddOrUpdate(pinShape, newWritingCommands, (_, _) => newWritingCommands);
        }

        /// <inheritdoc />
        public IReadOnlyList<IUserProgramCommand> GetFixWriteCommands() =>
            _commandsByShape.Values
                .SelectMany(list => list.FixWriteCommands)
                .ToList();

        /// <inheritdoc />
        public IReadOnlyList<IUserProgramCommand> GetFixWriteCommands(IOnlineDebugPinShape pinShape)
        {
            if (pinShape is null)
            {
                throw new ArgumentNullException(nameof(pinShape));
            }

            // Returns the stored array itself rather than a copy, or the shared empty list when
            // the shape has no entry.
            return _commandsByShape.TryGetValue(pinShape, out var writingCommands)
                ? writingCommands.FixWriteCommands
                : EmptyCommands;
        }

        /// <inheritdoc />
        public IReadOnlyList<IUserProgramCommand> GetSingleWriteCommands() =>
            _commandsByShape.Values
                .SelectMany(list => list.SingleWriteCommands)
                .ToList();

        /// <inheritdoc />
        public IReadOnlyList<IUserProgramCommand> GetSingleWriteCommands(IOnlineDebugPinShape pinShape)
        {
            if (pinShape is null)
            {
                throw new ArgumentNullException(nameof(pinShape));
            }

            return _commandsByShape.TryGetValue(pinShape, out var writingCommands)
                ? writingCommands.SingleWriteCommands
                : EmptyCommands;
        }

        /// <summary>
        /// Each shape is handled in an optimistic loop, so a concurrent Update is not overwritten
        /// with stale fixed commands.
        /// </summary>
        public void ClearSingleWriteCommands()
        {
            foreach ((IOnlineDebugPinShape pinShape, WritingCommands writingCommands) in _commandsByShape)
            {
                var currentCommands = writingCommands;

                while (true)
                {
                    if (currentCommands.SingleWriteCommands.Count == 0)
                    {
                        break;
                    }

                    // With no fixed commands, the entry is deleted through ICollection Remove,
                    // which removes the pair only if the shape still maps to this exact snapshot;
                    // WritingCommands does not override Equals, so the comparison is by reference.
                    if (currentCommands.FixWriteCommands.Count == 0)
                    {
                        ((ICollection<KeyValuePair<IOnlineDebugPinShape, WritingCommands>>)_commandsByShape).Remove(new KeyValuePair<IOnlineDebugPinShape, WritingCommands>(pinShape, currentCommands));
                        break;
                    }

                    var updatedWritingCommands = new WritingCommands(currentCommands.FixWriteCommands, EmptyCommands);

                    // TryUpdate swaps only if the entry is still the snapshot read earlier;
                    // otherwise another thread replaced it, so the loop re-reads and checks again.
                    if (_commandsByShape.TryUpdate(pinShape, updatedWritingCommands, currentCommands))
                    {
                        break;
                    }

                    if (!_commandsByShape.TryGetValue(pinShape, out currentCommands))
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Replacing the whole immutable object is what lets TryUpdate use it as a comparand.
        /// </summary>
        [SuppressMessage("ReSharper", "MemberCanBePrivate.Local")]
        private sealed class WritingCommands
        {
            public WritingCommands(
                IReadOnlyList<IUserProgramCommand> fixWriteCommands,
                IReadOnlyList<IUserProgramCommand> singleWriteCommands)
            {
                FixWriteCommands = fixWriteCommands ?? EmptyCommands;
                SingleWriteCommands = singleWriteCommands ?? EmptyCommands;
            }

            public IReadOnlyList<IUserProgramCommand> FixWriteCommands { get; }

            public IReadOnlyList<IUserProgramCommand> SingleWriteCommands { get; }
        }
    }
}
