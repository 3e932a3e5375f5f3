/*
 * Decides which elements in the displayed window of a debugged array may be written and which may
 * be read. CalculateAvailability first checks that the window holds one to eight consecutive
 * ascending indexes. It then finds writable elements by asking the writing availability service
 * whether each candidate still fits alongside the current writes. Readable elements depend on
 * whether the buffer can hold a read header. Both lists are returned together in a
 * DebugArrayElementsAvailability.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalmenex.Compiling.OnlineDebugging;

namespace ProgramRelayFBD.DomainLayer.OnlineDebugging
{
    public class SelectAvailableToDebugElementsService : ISelectAvailableToDebugElementsService
    {
        /// <summary>
        /// This is the upper bound on the window size and the starting capacity of both result
        /// lists.
        /// </summary>
        private const byte DisplayedRangeSize = 8;

        private readonly ArrayCommandProtocolSettings _protocolSettings;
        private readonly IArrayWritingAvailabilityService _arrayWritingAvailabilityService;

        public SelectAvailableToDebugElementsService(
            ArrayCommandProtocolSettings protocolSettings,
            IArrayWritingAvailabilityService arrayWritingAvailabilityService
        )
        {
            _protocolSettings = protocolSettings ?? throw new ArgumentNullException(nameof(protocolSettings));
            _arrayWritingAvailabilityService = arrayWritingAvailabilityService ?? throw new ArgumentNullException(nameof(arrayWritingAvailabilityService));
        }

        #region ISelectAvailableToDebugElementsService

        public DebugArrayElementsAvailability CalculateAvailability(
            IEnumerable<uint> displayedArrayElementsIndexes,
            IEnumerable<uint> writingArrayElementsIndexes,
            int availableBufferSize,
            ArrayStackLayout layout,
            IOnlineDebugArrayPinShape arrayPinShape
        )
        {
            if (displayedArrayElementsIndexes == null)
                throw new ArgumentNullException(nameof(displayedArrayElementsIndexes));
            if (writingArrayElementsIndexes == null)
                throw new ArgumentNullException(nameof(writingArrayElementsIndexes));
            if (layout == null)
                throw new ArgumentNullException(nameof(layout));
            if (arrayPinShape == null)
                throw new ArgumentNullException(nameof(arrayPinShape));

            var displayed = displayedArrayElementsIndexes.ToArray();

            EnforceDisplayedRange(displayed);

            var writableElements = CalculateWritableElements(displayed, writingArrayElementsIndexes, arrayPinShape, layout);
            var readableElements = CalculateReadableElements(displayed, availableBufferSize);
            return new DebugArrayElementsAvailability(writableElements, readableElements);
        }

        private static void EnforceDisplayedRange(uint[] displayed)
        {
            var count = displayed.Length;
            // The window must have 1 to 8 indexes, each one greater than the one before it: [3, 4,
            // 5] passes, while [3, 5] and [5, 4] throw.
            if (count == 0 || count > DisplayedRangeSize)
            {
                throw new ArgumentException($"Displayed range must contain no more than {DisplayedRangeSize} elements", nameof(displayed));
            }

            for (var i = 1; i < displayed.Length; i++)
            {
                if (displayed[i] != displayed[i - 1] + 1)
                {
                    throw new ArgumentException($"Displayed range must be continuous and sorted", nameof(displayed));
                }
            }
        }

        private IReadOnlyList<uint> CalculateWritableElements(
            uint[] displayedElementsIndexes,
            IEnumerable<uint> writingElementsIndexes,
            IOnlineDebugArrayPinShape arrayPinShape,
            ArrayStackLayout layout
        )
        {
            var writingElementIndexesArray = writingElementsIndexes.ToArray();
            var writingElementIndexesSet = writingElementIndexesArray.ToHashSet();
            var writableElements = new List<uint>(DisplayedRangeSize);
            for (var i = 0; i < displayedElementsIndexes.Length; i++)
            {
                var writedElementIndex = displayedElementsIndexes[i];
                // Elements already being written are left out of the result instead of being
                // tested again.
                if (writingElementIndexesSet.Contains(writedElementIndex))
                {
                    continue;
                }

                // Each candidate is tested on its own against the existing writes, so the result
                // lists elements that can each be added alone, not a set guaranteed to fit
                // together.
                var testIndices = AddIndex(writingElementIndexesArray, writedElementIndex);
                if (_arrayWritingAvailabilityService.CanFitWritingCommands(arrayPinShape, testIndices, layout))
                {
                    writableElements.Add(writedElementIndex);
                }
            }
            return writableElements;
        }

        private IReadOnlyList<uint> CalculateReadableElements(uint[] displayedElementsIndexes, int availableBuffer)
        {
            var remainingBuffer = availableBuffer;

            var readableElements = new List<uint>(DisplayedRangeSize);

            var firstElementAdded = false;

            foreach (var displayedElementsIndex in displayedElementsIndexes)
            {
                // Only the header size is charged against the buffer, and only once, before the
                // first element. With a header of 6, a buffer of 4 gives no readable elements and
                // a buffer of 10 gives the whole window.
                if (!firstElementAdded)
                {
                    if (remainingBuffer < _protocolSettings.HeaderSize)
                    {
                        break;
                    }

                    remainingBuffer -= _protocolSettings.HeaderSize;

                    firstElementAdded = true;
                }

                readableElements.Add(displayedElementsIndex);
            }
            return readableElements;
        }

        #endregion ISelectAvailableToDebugElementsService

        /// <summary>
        /// Returns a new array with index inserted before the first existing item greater than it,
        /// which keeps ascending order when the input is ascending: [2, 5] with 3 gives [2, 3, 5],
        /// and with 9 gives [2, 5, 9].
        /// </summary>
        private static uint[] AddIndex(uint[] indexes, uint index)
        {
            var testAppendedIndexes = new uint[indexes.Length + 1];
            var curregInitialItemIndex = 0;
            var indexAdded = false;
            for (var j = 0; j < testAppendedIndexes.Length; j++)
            {
                void AddItemFromInitialArray()
                {
                    if (!indexAdded)
                    {
                        // The new index goes into this slot once the original items are used up or
                        // the next original is larger, so an equal value lands after its
                        // duplicate.
                        if (curregInitialItemIndex == indexes.Length || index < indexes[curregInitialItemIndex])
                        {
                            testAppendedIndexes[j] = index;
                            indexAdded = true;
                            return;
                        }
                    }
                    testAppendedIndexes[j] = indexes[curregInitialItemIndex];
                    ++curregInitialItemIndex;
                }
                AddItemFromInitialArray();
            }
            return testAppendedIndexes;
        }
    }
}
