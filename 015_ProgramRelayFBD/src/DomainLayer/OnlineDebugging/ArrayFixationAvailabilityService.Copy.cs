/*
 * Decides whether fixation may be turned on for some array elements. It expands the requested
 * inclusive ranges into a flat list of element indices and asks the writing availability service
 * whether the write commands for them fit. The answer comes entirely from that service; this class
 * only checks its arguments and builds the index list.
 */
using Jalmenex.Compiling.OnlineDebugging;
using Jalmenex.ProgrammableRelay;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ProgramRelayFBD.DomainLayer.OnlineDebugging
{
    public sealed class ArrayFixationAvailabilityService
        : IArrayFixationAvailabilityService
    {
        private readonly IArrayWritingAvailabilityService
            _arrayWritingAvailabilityService;

        public ArrayFixationAvailabilityService(
            IArrayWritingAvailabilityService
                arrayWritingAvailabilityService)
        {
            _arrayWritingAvailabilityService =
                arrayWritingAvailabilityService ??
                throw new ArgumentNullException(
                    nameof(arrayWritingAvailabilityService));
        }

        public bool CanEnableFixation(
            IOnlineDebugArrayPinShape arrayPinShape,
            IReadOnlyList<ArrayRange> ranges,
            ArrayStackLayout layout)
        {
            if (arrayPinShape == null)
                throw new ArgumentNullException(nameof(arrayPinShape));

            if (ranges == null)
                throw new ArgumentNullException(nameof(ranges));

            if (layout == null)
                throw new ArgumentNullException(nameof(layout));

            // Ranges 2..4 and 7..7 expand to 2, 3, 4, 7; overlapping ranges repeat indices,
            // because nothing here removes duplicates.
            var absoluteElementIndices = ranges
                .SelectMany(range => Enumerable.Range(
                    range.StartIndex,
                    range.EndIndex - range.StartIndex + 1))
                .Select(index => (uint)index)
                .ToArray();

            return _arrayWritingAvailabilityService
                .CanFitWritingCommands(
                    arrayPinShape,
                    absoluteElementIndices,
                    layout);
        }
    }
}
