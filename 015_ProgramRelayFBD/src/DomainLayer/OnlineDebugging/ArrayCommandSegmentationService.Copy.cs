/*
 * Decides how many array elements one debug command may carry. The payload limit is the smaller of
 * the protocol maximum and the largest power of two that fits in the device input buffer after the
 * header. The element count is then reduced until its byte length is itself a power of two,
 * because payload sizes are encoded as exponents. The command service calls this repeatedly,
 * taking one segment at a time from the elements that remain.
 */
using System;

namespace ProgramRelayFBD.DomainLayer.OnlineDebugging
{
    public sealed class ArrayCommandSegmentationService : IArrayCommandSegmentationService
    {
        private readonly ArrayCommandProtocolSettings _protocolSettings;
        /// <summary>
        /// Defaults to int.MaxValue, which leaves the protocol maximum as the only limit in
        /// practice.
        /// </summary>
        private readonly int _inputBufferSize;

        public ArrayCommandSegmentationService(
            ArrayCommandProtocolSettings protocolSettings,
            int inputBufferSize = int.MaxValue)
        {
            _protocolSettings = protocolSettings ??
                throw new ArgumentNullException(nameof(protocolSettings));

            if (inputBufferSize <= 0)
                throw new ArgumentOutOfRangeException(nameof(inputBufferSize));

            _inputBufferSize = inputBufferSize;
        }

        /// <summary>
        /// Example with 4-byte elements and a 128-byte limit: at most 32 elements fit. For 13
        /// remaining, 52, 48, 44, 40 and 36 bytes are rejected in turn, so 8 elements (32 bytes)
        /// are returned; the next call with 5 returns 4, then 1 remains.
        /// </summary>
        public int FindLargestSegment(int remainingElementsCount, ArrayStackLayout layout)
        {
            if (remainingElementsCount <= 0)
                throw new ArgumentOutOfRangeException(nameof(remainingElementsCount));

            if (layout == null)
                throw new ArgumentNullException(nameof(layout));

            int maxPayloadBytes = GetEffectiveMaxPayloadBytes();

            int maxElements = maxPayloadBytes / layout.BytesPerElement;

            // Thrown when a single element is larger than the payload limit.
            if (maxElements < 1)
                throw new InvalidOperationException();

            int count = Math.Min(remainingElementsCount, maxElements);

            while (count > 1 &&
                   !IsPowerOfTwo(layout.GetByteLengthForElements(count)))
            {
                count--;
            }

            // Reached with count 1 when BytesPerElement is itself not a power of two, e.g. 3
            // bytes.
            if (count < 1 ||
                !IsPowerOfTwo(layout.GetByteLengthForElements(count)))
            {
                throw new InvalidOperationException();
            }

            return count;
        }

        private int GetEffectiveMaxPayloadBytes()
        {
            int protocolMax =
                _protocolSettings.MaxPayloadBytesPerCommand;

            // Space left for payload once the header is subtracted from the input buffer.
            int bufferMax =
                _inputBufferSize - _protocolSettings.HeaderSize;

            if (bufferMax < 1)
                throw new InvalidOperationException();

            return Math.Min(
                protocolMax,
                RoundDownToPowerOfTwo(bufferMax));
        }

        /// <summary>
        /// Gives the largest power of two not above value, for value of at least 1: 100 gives 64,
        /// and 1 gives 1. Comparing against value / 2 stops power from being doubled past value.
        /// </summary>
        private static int RoundDownToPowerOfTwo(int value)
        {
            int power = 1;

            while (power <= value / 2)
                power <<= 1;

            return power;
        }

        private static bool IsPowerOfTwo(int value)
        {
            return value > 0 &&
                   (value & (value - 1)) == 0;
        }
    }
}
