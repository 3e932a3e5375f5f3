/*
 * Computes the byte size of write commands for a set of array element indexes. Strictly increasing
 * indexes are grouped into runs of consecutive values, and each run is cut into segments chosen by
 * the segmentation service. Every segment costs the protocol header plus the layout's byte length
 * for its elements.
 */
namespace ProgramRelayFBD.DomainLayer.OnlineDebugging;

public sealed class CalculateArrayWriteCommandsSizeService : ICalculateArrayWriteCommandsSizeService
{
    private readonly ArrayCommandProtocolSettings _protocolSettings;
    private readonly IArrayCommandSegmentationService _segmentationService;

    public CalculateArrayWriteCommandsSizeService(
        ArrayCommandProtocolSettings protocolSettings,
        IArrayCommandSegmentationService segmentationService)
    {
        _protocolSettings = protocolSettings ??
                            throw new ArgumentNullException(nameof(protocolSettings));

        _segmentationService = segmentationService ??
                               throw new ArgumentNullException(nameof(segmentationService));
    }

    public int CalculateSize(
        IEnumerable<uint> writingArrayElementsIndexes,
        ArrayStackLayout layout)
    {
        if (writingArrayElementsIndexes == null)
        {
            throw new ArgumentNullException(nameof(writingArrayElementsIndexes));
        }

        if (layout == null)
        {
            throw new ArgumentNullException(nameof(layout));
        }

        var indexes = writingArrayElementsIndexes.ToArray();

        if (indexes.Length == 0)
        {
            return 0;
        }

        // Throws on any unsorted or repeated index, because run detection relies on strictly
        // ascending order.
        EnforceWritingIndexes(indexes);

        var result = 0;
        var begin = indexes[0];
        var end = indexes[0];

        for (var i = 1; i < indexes.Length; i++)
        {
            // Example: indexes 2, 3, 4, 7 form a run of 3 elements and a run of 1, and each run is
            // sized separately.
            if (indexes[i] == end + 1)
            {
                end = indexes[i];

                continue;
            }

            result += CalculateContinuousRangeSize((int)(end - begin) + 1, layout);

            begin = indexes[i];
            end = indexes[i];
        }

        // The last run is only closed after the loop ends.
        result += CalculateContinuousRangeSize((int)(end - begin) + 1, layout);

        return result;
    }

    private static void EnforceWritingIndexes(uint[] writingIndexes)
    {
        for (var i = 1; i < writingIndexes.Length; i++)
        {
            if (writingIndexes[i] <= writingIndexes[i - 1])
            {
                throw new ArgumentException("Ranges must be sorted", nameof(writingIndexes));
            }
        }
    }

    private int CalculateContinuousRangeSize(int elementsCount, ArrayStackLayout layout)
    {
        var result = 0;
        var processedElementsCount = elementsCount;

        while (processedElementsCount > 0)
        {
            // If a run of 10 gets segments of 8 and 2, the run costs two headers plus the bytes of
            // 8 and 2 elements.
            var chunkLength = _segmentationService.FindLargestSegment(processedElementsCount, layout);
            result += _protocolSettings.HeaderSize + layout.GetByteLengthForElements(chunkLength);
            processedElementsCount -= chunkLength;
        }

        return result;
    }
}
