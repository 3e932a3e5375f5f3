/*
 * Turns lists of displayed array element indexes into contiguous index ranges and passes them to
 * the array elements commands service as read or write commands. Reads pass ranges only. Writes
 * also join each range's element values into one byte block, keeping fixed writes and single
 * writes in separate range and value sequences. Both paths find runs with the same scan: an index
 * exactly one above the previous extends the run, and any other index starts a new one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.OnlineDebugging;

namespace ProgramRelayFBD.ApplicationLayer.OnlineDebugging
{
    public class DisplayedArrayElementsDebuggingService : IDisplayedArrayElementsDebuggingService
    {
        private readonly IArrayElementsCommandsService _arrayElementsCommandsService;

        public DisplayedArrayElementsDebuggingService(IArrayElementsCommandsService arrayElementsCommandsService)
        {
            _arrayElementsCommandsService = arrayElementsCommandsService ?? throw new ArgumentNullException(nameof(arrayElementsCommandsService));
        }

        public void UpdateReadDebuggingCommands(DisplayedArrayElementsReadRequest request)
        {
            if (request == null)
                throw new ArgumentNullException(nameof(request));

            var continuousRanges = BuildContinuousRanges(request.ArrayElementsIndexes);

            _arrayElementsCommandsService.UpdateReadCommandsByArrayElements(
                new DebuggingArrayElementsReadData(
                    continuousRanges, 
                    request.Layout, 
                    request.NextInstructionNumber, 
                    request.ArrayPinShape, 
                    request.ArrayElementsValuesUpdater));
        }

        public void UpdateWriteDebuggingCommands(DisplayedArrayElementsWriteRequest request)
        {
            if (request == null)
                throw new ArgumentNullException(nameof(request));
            
            // ToList forces the lazy iterator here, so its argument checks and the BlockCopy calls
            // run now. The range and value selections below then read the same segments in the
            // same order, keeping the Nth range paired with the Nth byte block.
            var fixWriteSegments = BuildContinuousRangesWithValues(
                request.ArrayElementsIndexesToFixWrite,
                request.ValuesToFixWrite,
                request.Layout)
                .ToList();

            var singleWriteSegments = BuildContinuousRangesWithValues(
                request.ArrayElementsIndexesToSingleWrite,
                request.ValuesToSingleWrite,
                request.Layout)
                .ToList();

            _arrayElementsCommandsService.UpdateWriteCommandsByArrayElements(
                new DebuggingArrayElementsWriteData(
                    fixWriteSegments.Select(item => item.ArrayRange),
                    singleWriteSegments.Select(item => item.ArrayRange),
                    fixWriteSegments.Select(item => item.Values),
                    singleWriteSegments.Select(item => item.Values),
                    request.Layout,
                    request.NextInstructionNumber, 
                    request.ArrayPinShape));
        }

        /// <summary>
        /// Scans indexes in the given order and closes a run whenever the next index is not exactly
        /// one above the last; each range holds its first and last index. For example, {2, 3, 4, 7,
        /// 8} gives (2, 4) and (7, 8). Unsorted {5, 4} gives (5, 5) and (4, 4), and duplicates {3,
        /// 3} give two (3, 3) ranges. An empty array gives no ranges.
        /// </summary>
        private static IEnumerable<ArrayRange> BuildContinuousRanges(int[] indexes)
        {
            if (indexes == null)
                throw new ArgumentNullException(nameof(indexes));

            if (indexes.Length == 0)
                return Enumerable.Empty<ArrayRange>();

            var result = new List<ArrayRange>();

            var rangeStart = indexes[0];
            var rangeEnd = indexes[0];

            for (int i = 1; i < indexes.Length; i++)
            {
                var current = indexes[i];

                if (current == rangeEnd + 1)
                {
                    rangeEnd = current;
                    continue;
                }

                result.Add(new ArrayRange(rangeStart, rangeEnd));

                rangeStart = current;
                rangeEnd = current;
            }

            // The last run is never closed inside the loop, so it is added here.
            result.Add(new ArrayRange(rangeStart, rangeEnd));

            return result;
        }
        
        /// <summary>
        /// Uses the same grouping as BuildContinuousRanges, with values[i] belonging to indexes[i].
        /// Because this is an iterator, its argument checks run only when enumeration starts, not
        /// at the call.
        /// </summary>
        private IEnumerable<ArrayElementsValuesSegment> BuildContinuousRangesWithValues(
            int[] indexes,
            IReadOnlyList<byte[]> values,
            ArrayStackLayout layout)
        {
            if (indexes == null)
                throw new ArgumentNullException(nameof(indexes));

            if (values == null)
                throw new ArgumentNullException(nameof(values));

            if (layout == null)
                throw new ArgumentNullException(nameof(layout));

            if (indexes.Length != values.Count)
                throw new ArgumentException("Indexes and values must have the same length.");

            if (indexes.Length == 0)
                yield break;

            var rangeStart = indexes[0];
            var rangeEnd = indexes[0];

            var buffer = new List<byte[]> { values[0] };

            for (int i = 1; i < indexes.Length; i++)
            {
                var current = indexes[i];

                if (current == rangeEnd + 1)
                {
                    buffer.Add(values[i]);
                    rangeEnd = current;
                    continue;
                }

                // CreateSegment copies the buffered values into a new array, so clearing and
                // refilling the buffer afterwards does not change segments already returned.
                yield return CreateSegment(rangeStart, rangeEnd, buffer, layout);

                rangeStart = current;
                rangeEnd = current;
                buffer.Clear();
                buffer.Add(values[i]);
            }

            yield return CreateSegment(rangeStart, rangeEnd, buffer, layout);
        }

        /// <summary>
        /// Concatenates exactly BytesPerElement bytes from the start of each value. With
        /// BytesPerElement 2 and three values, the block is 6 bytes and the values land at offsets
        /// 0, 2 and 4. Extra bytes in a longer value are dropped, and a shorter value makes
        /// BlockCopy throw ArgumentException.
        /// </summary>
        private static ArrayElementsValuesSegment CreateSegment(
            int rangeStart,
            int rangeEnd,
            List<byte[]> values,
            ArrayStackLayout layout)
        {
            var generalValue = new byte[values.Count * layout.BytesPerElement];

            var index = 0;
            foreach (var value in values)
            {
                Buffer.BlockCopy(
                    value,
                    0,
                    generalValue,
                    index,
                    layout.BytesPerElement);

                index += layout.BytesPerElement;
            }

            return new ArrayElementsValuesSegment(new ArrayRange(rangeStart, rangeEnd), generalValue);
        }

        private sealed class ArrayElementsValuesSegment
        {
            public ArrayRange ArrayRange { get; }

            public byte[] Values { get; }

            public ArrayElementsValuesSegment(ArrayRange arrayRange, byte[] values)
            {
                ArrayRange = arrayRange;
                Values = values;
            }
        }
    }
}
