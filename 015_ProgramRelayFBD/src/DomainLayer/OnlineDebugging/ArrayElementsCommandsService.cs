/*
 * Turns array element ranges from the debugger into stack array commands and publishes them as
 * domain events. Each range is cut into segments whose size comes from the segmentation service,
 * and every segment becomes one command. Reading commands are built from an element index and
 * count, while writing commands carry a byte offset and a copy of their slice of the values. The
 * command sequences are built lazily with LINQ and iterators, so segmentation and payload checks
 * run only when the event's receiver enumerates them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DomainTemplates;
using Jalmenex.Compiling.OnlineDebugging;
using ProgramRelayFBD.DomainLayer.OnlineDebugging.Events;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.OnlineDebugging;

public class ArrayElementsCommandsService : IArrayElementsCommandsService
{
    private readonly ArrayCommandProtocolSettings _protocolSettings;
    private readonly ArrayStackCommandHeaderPacker _headerPacker;
    private readonly IArrayCommandSegmentationService _segmentationService;

    public ArrayElementsCommandsService(
        ArrayCommandProtocolSettings protocolSettings,
        ArrayStackCommandHeaderPacker headerPacker,
        IArrayCommandSegmentationService segmentationService)
    {
        _protocolSettings = protocolSettings ?? throw new ArgumentNullException(nameof(protocolSettings));
        _headerPacker = headerPacker ?? throw new ArgumentNullException(nameof(headerPacker));
        _segmentationService = segmentationService ?? throw new ArgumentNullException(nameof(segmentationService));
    }

    public void UpdateReadCommandsByArrayElements(DebuggingArrayElementsReadData debuggingData)
    {
        // SelectMany is deferred, so no reading command is created until the event's sequence is
        // enumerated.
        DomainEvents.Raise(new ArrayElementsReadCommandsCreatedEvent(
            debuggingData.RangesToRead.SelectMany(arrayRange => CreateReadingCommands(
                arrayRange.StartIndex,
                arrayRange.GetLength(),
                debuggingData.Layout,
                debuggingData.NextInstructionNumber,
                debuggingData.ArrayPinShape,
                debuggingData.ArrayElementsValuesUpdater)),
            debuggingData.ArrayPinShape));
    }

    public void UpdateWriteCommandsByArrayElements(DebuggingArrayElementsWriteData debuggingData)
    {
        // Zip pairs each range with its values by position, and any extra items in the longer of
        // the two sequences are ignored.
        IEnumerable<ProgramStackArrayFixWritingCommand> fixWritingCommands = debuggingData.RangesToFixWrite
            .Zip(debuggingData.ValuesToFixWrite, (range, values) => CreateFixWritingCommands(
                range,
                values,
                debuggingData.Layout,
                debuggingData.NextInstructionNumber,
                debuggingData.ArrayPinShape))
            .SelectMany(commands => commands);

        IEnumerable<ProgramStackArraySingleWritingCommand> singleWritingCommands = debuggingData.RangesToSingleWrite
            .Zip(debuggingData.ValuesToSingleWrite, (range, values) => CreateSingleWritingCommands(
                range,
                values,
                debuggingData.Layout,
                debuggingData.NextInstructionNumber,
                debuggingData.ArrayPinShape))
            .SelectMany(commands => commands);

        // Fix and single writing commands travel in one event, and a length mismatch in either of
        // them only throws when that sequence is enumerated.
        DomainEvents.Raise(new ArrayElementsWriteCommandsCreatedEvent(
            fixWritingCommands,
            singleWritingCommands,
            debuggingData.ArrayPinShape));
    }

    private IEnumerable<ProgramStackArrayReadingCommand> CreateReadingCommands(
        int arrayElementIndex,
        int arrayElementsCount,
        ArrayStackLayout layout,
        long nextInstructionNumber,
        IOnlineDebugArrayPinShape arrayPinShape,
        IArrayElementsValuesUpdater arrayElementsValuesUpdater)
    {
        var currentElementIndex = arrayElementIndex;
        var remainingElementsCount = arrayElementsCount;

        // Example: 20 elements with segments of 16 give one command at the start index with 16
        // elements and another 16 further on with 4, provided 4 elements also form a power-of-two
        // length.
        while (remainingElementsCount > 0)
        {
            var currentElementsCount = _segmentationService.FindLargestSegment(remainingElementsCount, layout);
            yield return new ProgramStackArrayReadingCommand(
                currentElementIndex,
                currentElementsCount,
                layout,
                _headerPacker,
                _protocolSettings,
                nextInstructionNumber,
                arrayPinShape,
                arrayElementsValuesUpdater);

            // The next segment starts right after this one, so the segments cover the range in
            // order without gaps.
            currentElementIndex += currentElementsCount;
            remainingElementsCount -= currentElementsCount;
        }
    }

    private IEnumerable<ProgramStackArrayFixWritingCommand> CreateFixWritingCommands(
        ArrayRange range,
        IEnumerable<byte> values,
        ArrayStackLayout layout,
        long nextInstructionNumber,
        IOnlineDebugArrayPinShape arrayPinShape)
    {
        // The fix and single variants differ only in the command type that the factory creates.
        return CreateWritingCommands(range, values, layout, arrayPinShape,
            (payload, byteOffset, payloadBytes) => new ProgramStackArrayFixWritingCommand(
                byteOffset,
                payloadBytes,
                payload,
                _headerPacker,
                _protocolSettings,
                nextInstructionNumber,
                arrayPinShape));
    }

    private IEnumerable<ProgramStackArraySingleWritingCommand> CreateSingleWritingCommands(
        ArrayRange range,
        IEnumerable<byte> values,
        ArrayStackLayout layout,
        long nextInstructionNumber,
        IOnlineDebugArrayPinShape arrayPinShape)
    {
        return CreateWritingCommands(range, values, layout, arrayPinShape,
            (payload, byteOffset, payloadBytes) => new ProgramStackArraySingleWritingCommand(
                byteOffset,
                payloadBytes,
                payload,
                _headerPacker,
                _protocolSettings,
                nextInstructionNumber,
                arrayPinShape));
    }

    /// <summary>
    /// Shared segmentation loop for both writing command types: it walks the range in segments and
    /// hands each one its payload, its byte offset from the stack top and its length to the
    /// factory.
    /// </summary>
    private IEnumerable<TCommand> CreateWritingCommands<TCommand>(
        ArrayRange range,
        IEnumerable<byte> values,
        ArrayStackLayout layout,
        IOnlineDebugArrayPinShape arrayPinShape,
        Func<byte[], ulong, int, TCommand> createCommand)
        where TCommand : IUserProgramArrayStackCommand
    {
        // A byte array is used as it is; any other sequence is copied once so Buffer.BlockCopy can
        // slice it.
        var valuesArray = values as byte[] ?? values.ToArray();
        ValidateWritingPayload(range, valuesArray, layout);

        var currentElementIndex = range.StartIndex;
        var remainingElementsCount = range.GetLength();
        var sourceOffset = 0;

        while (remainingElementsCount > 0)
        {
            var currentElementsCount = _segmentationService.FindLargestSegment(remainingElementsCount, layout);
            var payloadBytes = layout.GetByteLengthForElements(currentElementsCount);
            var payload = new byte[payloadBytes];
            // sourceOffset moves forward by each payload length, so consecutive segments take
            // consecutive slices of the values, for example bytes 0 to 63 and then 64 onward.
            Buffer.BlockCopy(valuesArray, sourceOffset, payload, 0, payloadBytes);

            var relativeElementIndex = arrayPinShape.GetRelativeElementIndex(currentElementIndex);
            // The absolute element index is first made relative to the pin shape, then turned into
            // a byte offset and added to the shape's offset from the stack top. For example, a
            // shape offset of 10 and a layout offset of 8 give 18.
            var byteOffset = (ulong)(arrayPinShape.StackByteOffsetFromTop + layout.GetByteOffset(relativeElementIndex));
            yield return createCommand(payload, byteOffset, payloadBytes);

            currentElementIndex += currentElementsCount;
            remainingElementsCount -= currentElementsCount;
            sourceOffset += payloadBytes;
        }
    }

    private static void ValidateWritingPayload(ArrayRange range, byte[] values, ArrayStackLayout layout)
    {
        // The values must hold exactly as many bytes as the layout gives for the whole range; a
        // shorter or longer input throws before any command is produced.
        var expectedLength = layout.GetByteLengthForElements(range.GetLength());
        if (values.Length != expectedLength)
        {
            throw new ArgumentException(nameof(values));
        }
    }
}
