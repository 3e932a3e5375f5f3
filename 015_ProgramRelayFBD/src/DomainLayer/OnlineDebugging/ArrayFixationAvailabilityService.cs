/*
 * Decides whether fixation can be turned on for the chosen ranges of an array pin shape. The
 * ranges are expanded into individual element indices, and the answer is whatever the writing
 * availability service says about fitting writing commands for those indices. No other condition
 * is checked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalmenex.Compiling.OnlineDebugging;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.OnlineDebugging;

/// <summary>
/// Разрешает fixation только для диапазонов, которые можно фиксировать
/// как обычный ArrayPinShape LD-стека.
/// </summary>
public sealed class ArrayFixationAvailabilityService : IArrayFixationAvailabilityService
{
    private readonly IArrayWritingAvailabilityService _arrayWritingAvailabilityService;

    public ArrayFixationAvailabilityService(IArrayWritingAvailabilityService arrayWritingAvailabilityService)
    {
        _arrayWritingAvailabilityService = arrayWritingAvailabilityService
                                           ?? throw new ArgumentNullException(
                                               nameof(arrayWritingAvailabilityService));
    }

    /// <inheritdoc/>
    public bool CanEnableFixation(
        IOnlineDebugArrayPinShape arrayPinShape,
        IReadOnlyList<ArrayRange> ranges,
        ArrayStackLayout layout)
    {
        if (arrayPinShape == null)
        {
            throw new ArgumentNullException(nameof(arrayPinShape));
        }

        if (ranges == null)
        {
            throw new ArgumentNullException(nameof(ranges));
        }

        if (layout == null)
        {
            throw new ArgumentNullException(nameof(layout));
        }

        // Ranges are inclusive at both ends, so StartIndex 3 and EndIndex 5 give 3, 4 and 5.
        // Overlapping ranges give the shared indices more than once.
        var indices = ranges
            .SelectMany(range => Enumerable.Range(range.StartIndex, range.EndIndex - range.StartIndex + 1))
            .Select(index => (uint)index)
            .ToArray();

        return _arrayWritingAvailabilityService.CanFitWritingCommands(arrayPinShape, indices, layout);
    }
}
