/*
 * Turns requests to read or write array elements during online debugging into stack commands and
 * publishes them as domain events. The segmentation service splits each index range into chunks
 * with power-of-two byte sizes. Reads get one command per chunk, carrying the element index and
 * count. Writes also slice the supplied bytes and work out each chunk's stack byte offset through
 * the array pin shape and the layout. The command sequences are lazy, so the iterator methods run,
 * and throw, only when an event consumer enumerates them.
 */
using DomainTemplates;
using Jalmenex.Compiling.OnlineDebugging;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.OnlineDebugging.Events;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ProgramRelayFBD.DomainLayer.OnlineDebugging
{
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
            _protocolSettings = protocolSettings ??
                throw new ArgumentNullException(nameof(protocolSettings));

            _headerPacker = headerPacker ??
                throw new ArgumentNullException(nameof(headerPacker));

            _segmentationService = segmentationService ??
                throw new ArgumentNullException(nameof(segmentationService));
        }

        public void UpdateReadCommandsByArrayElements(
            DebuggingArrayElementsReadData debuggingData)
        {
            // All ranges produce one flat sequence inside a single event for the shape, and
            // nothing is built until that sequence is enumerated.
            DomainEvents.Raise(
                new ArrayElementsReadCommandsCreatedEvent(
                    debuggingData.RangesToRead
                        .SelectMany(arrayRange =>
                            CreateReadingCommands(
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
            // Each fixed-write range pairs with the value bytes at the same position; Zip stops at
            // the shorter list, so unmatched ranges or values are dropped.
            var fixWritingCommands = debuggingData.RangesToFixWrite
                .Zip(
                    debuggingData.ValuesToFixWrite,
                    (range, values) => CreateFixWritingCommands(
                        range,
                        values,
                        debuggingData.Layout,
                        debuggingData.NextInstructionNumber,
                        debuggingData.ArrayPinShape))
                .SelectMany(commands => commands);

            // Single writes are paired and segmented the same way as the fixed writes, but produce
            // a different command type.
            var singleWritingCommands = debuggingData.RangesToSingleWrite
                .Zip(
                    debuggingData.ValuesToSingleWrite,
                    (range, values) => CreateSingleWritingCommands(
                        range,
                        values,
                        debuggingData.Layout,
                        debuggingData.NextInstructionNumber,
                        debuggingData.ArrayPinShape))
                .SelectMany(commands => commands);

            // Fixed and single write sequences travel together in one event.
            DomainEvents.Raise(new ArrayElementsWriteCommandsCreatedEvent(
                fixWritingCommands,
                singleWritingCommands,
                debuggingData.ArrayPinShape));
        }

        /// <summary>
        /// Walks the range from its first index. For example, 13 elements of 4 bytes with a
        /// 128-byte limit become commands of 8, 4 and 1 elements, starting at start, start + 8 and
        /// start + 12.
        /// </summary>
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

            // The loop ends because FindLargestSegment returns at least 1 or throws.
            while (remainingElementsCount > 0)
            {
                var currentElementsCount = _segmentationService
                    .FindLargestSegment(remainingElementsCount, layout);

                yield return new ProgramStackArrayReadingCommand(
                    currentElementIndex,
                    currentElementsCount,
                    layout,
                    _headerPacker,
                    _protocolSettings,
                    nextInstructionNumber,
                    arrayPinShape,
                    arrayElementsValuesUpdater);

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
            return CreateWritingCommands(
                range,
                values,
                layout,
                arrayPinShape,
                (payload, byteOffset, payloadBytes)
                    => new ProgramStackArrayFixWritingCommand(
                        byteOffset,
                        payloadBytes,
                        payload,
                        _headerPacker,
                        _protocolSettings,
                        nextInstructionNumber,
                        arrayPinShape));
        }

        private IEnumerable<ProgramStackArraySingleWritingCommand> CreateSingleWritingCommands(ArrayRange range, IEnumerable<byte> values, ArrayStackLayout layout, long nextInstructionNumber, IOnlineDebugArrayPinShape arrayPinShape)
        {
            return CreateWritingCommands(
                range,
                values,
                layout,
                arrayPinShape,
                (payload, byteOffset, payloadBytes)
                    => new ProgramStackArraySingleWritingCommand(
                        byteOffset,
                        payloadBytes,
                        payload,
                        _headerPacker,
                        _protocolSettings,
                        nextInstructionNumber,
                        arrayPinShape));
        }

        /// <summary>
        /// Shared write loop; the delegate chooses the command type and receives the payload slice,
        /// the stack byte offset and the payload length.
        /// </summary>
        private IEnumerable<TCommand> CreateWritingCommands<TCommand>(
            ArrayRange range,
            IEnumerable<byte> values,
            ArrayStackLayout layout,
            IOnlineDebugArrayPinShape arrayPinShape,
            Func<byte[], ulong, int, TCommand> createCommand)
            where TCommand : IUserProgramArrayStackCommand
        {
            // Skips a second copy when the caller already passes a byte array.
            var valuesArray = values as byte[] ?? values.ToArray();

            // Runs on first enumeration, because this is an iterator method.
            ValidateWritingPayload(
                range,
                valuesArray,
                layout);

            var currentElementIndex = range.StartIndex;
            var remainingElementsCount = range.GetLength();
            var sourceOffset = 0;

            while (remainingElementsCount > 0)
            {
                var currentElementsCount = _segmentationService
                    .FindLargestSegment(
                        remainingElementsCount,
                        layout);

                var payloadBytes = layout.GetByteLengthForElements(
                    currentElementsCount);

                // Each command gets a fresh array, so it owns its slice.
                var payload = new byte[payloadBytes];

                // Values are packed at BytesPerElement bytes per element, so this chunk's slice
                // starts at sourceOffset.
                Buffer.BlockCopy(
                    valuesArray,
                    sourceOffset,
                    payload,
                    0,
                    payloadBytes);

                // Converts the logical array index into a zero-based position inside the shape's
                // array.
                var relativeElementIndex = arrayPinShape.GetRelativeElementIndex(
                    currentElementIndex);

                // Example: relative index 5, in a layout of one-byte elements with four per 4-byte
                // cell, gives 1 * 4 + 1 * 1 = 5; with the array 16 bytes from the stack top, the
                // command targets byte 21.
                var byteOffset =
                    (ulong)(arrayPinShape.StackByteOffsetFromTop +
                    layout.GetByteOffset(relativeElementIndex));

                yield return createCommand(
                    payload,
                    byteOffset,
                    payloadBytes);

                currentElementIndex += currentElementsCount;
                remainingElementsCount -= currentElementsCount;
                sourceOffset += payloadBytes;
            }
        }

        /// <summary>
        /// The values must hold exactly one range's worth of bytes: with 4-byte elements, 10
        /// elements need 40, so 39 or 41 throws.
        /// </summary>
        private static void ValidateWritingPayload(
            ArrayRange range,
            byte[] values,
            ArrayStackLayout layout)
        {
            var expectedLength = layout.GetByteLengthForElements(
                range.GetLength());

            if (values.Length != expectedLength)
                throw new ArgumentException(nameof(values));
        }
    }
}
