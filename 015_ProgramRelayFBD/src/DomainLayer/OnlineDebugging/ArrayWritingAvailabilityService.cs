/*
 * Decides whether array element writes for one pin fit into the command buffer. The requested
 * indexes are deduplicated and sorted, and their byte cost is taken from the array write size
 * service. That cost is compared with the free buffer space plus the bytes already used by the
 * pin's own fix and single write commands, so those existing commands count as available space for
 * the request.
 */
using Jalmenex.Compiling.OnlineDebugging;

namespace ProgramRelayFBD.DomainLayer.OnlineDebugging;

public sealed class ArrayWritingAvailabilityService : IArrayWritingAvailabilityService
{
    /// <summary>
    /// Added once to any non-empty command set, both for the requested writes and for the pin's
    /// existing writes; an empty set costs 0 bytes.
    /// </summary>
    private const int NopCommandSize = 3;

    private readonly ICalculateCommandsBufferAvailableSizeService
        _calculateCommandsBufferAvailableSizeService;

    private readonly IArrayElementsWriteCommandsRepository _arrayElementsWriteCommandsRepository;
    private readonly ICalculateArrayWriteCommandsSizeService _calculateArrayWriteCommandsSizeService;
    
    public ArrayWritingAvailabilityService(
        ICalculateCommandsBufferAvailableSizeService calculateCommandsBufferAvailableSizeService,
        IArrayElementsWriteCommandsRepository arrayElementsWriteCommandsRepository,
        ICalculateArrayWriteCommandsSizeService calculateArrayWriteCommandsSizeService)
    {
        _calculateCommandsBufferAvailableSizeService = calculateCommandsBufferAvailableSizeService ??
                                                       throw new ArgumentNullException(
                                                           nameof(calculateCommandsBufferAvailableSizeService));

        _arrayElementsWriteCommandsRepository = arrayElementsWriteCommandsRepository ??
                                                throw new ArgumentNullException(
                                                    nameof(arrayElementsWriteCommandsRepository));

        _calculateArrayWriteCommandsSizeService = calculateArrayWriteCommandsSizeService ??
                                                  throw new ArgumentNullException(
                                                      nameof(calculateArrayWriteCommandsSizeService));
    }

    public bool CanFitWritingCommands(
        IOnlineDebugPinShape pinShape,
        IEnumerable<uint> writingIndexes,
        ArrayStackLayout layout)
    {
        if (pinShape == null)
        {
            throw new ArgumentNullException(nameof(pinShape));
        }

        if (writingIndexes == null)
        {
            throw new ArgumentNullException(nameof(writingIndexes));
        }

        if (layout == null)
        {
            throw new ArgumentNullException(nameof(layout));
        }

        // Distinct values in ascending order are required because the size service throws on
        // unsorted or repeated indexes; for example 5, 3, 5 becomes 3, 5.
        var uniqueWritingIndexes = writingIndexes
            .Distinct()
            .OrderBy(index => index)
            .ToArray();

        var requiredByteLength = CalculateCommandsSize(uniqueWritingIndexes, layout);

        var availableByteLength = _calculateCommandsBufferAvailableSizeService.Calculate();

        var currentPinCommandsSize = CalculateCurrentPinCommandsSize(pinShape);

        // Example: 40 free bytes, 12 bytes of existing pin commands and a 50-byte requirement give
        // 52 >= 50, so true. The result can be true even when the available size alone is
        // negative.
        return availableByteLength + currentPinCommandsSize >= requiredByteLength;
    }

    private int CalculateCurrentPinCommandsSize(IOnlineDebugPinShape pinShape)
    {
        var commands = _arrayElementsWriteCommandsRepository
            .GetFixWriteCommands(pinShape)
            .Concat(_arrayElementsWriteCommandsRepository.GetSingleWriteCommands(pinShape))
            .ToArray();

        // Existing fix and single write commands are packed to measure their bytes; when there are
        // none, NopCommandSize is not counted either.
        return commands.Length == 0
            ? 0
            : commands.Sum(command => command.Pack().Count()) + NopCommandSize;
    }

    private int CalculateCommandsSize(uint[] writingIndexes, ArrayStackLayout layout)
    {
        return writingIndexes.Length == 0
            ? 0
            : _calculateArrayWriteCommandsSizeService.CalculateSize(writingIndexes, layout) + NopCommandSize;
    }
}
