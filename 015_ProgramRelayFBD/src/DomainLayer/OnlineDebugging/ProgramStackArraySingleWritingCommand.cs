/*
 * Represents a command that writes one value, as a block of bytes at a byte offset, into a
 * debugged array on the program stack. It validates and packs the same way as the fixed-writing
 * command, but it sends operation id 0x03 and also carries the ISingleWritingCommand marker.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalmenex.Compiling.OnlineDebugging;

namespace ProgramRelayFBD.DomainLayer.OnlineDebugging
{
    public class ProgramStackArraySingleWritingCommand : IUserProgramArrayStackCommand, ISingleWritingCommand
    {
        private const byte SingleWritingOperationId = 0x03;

        private readonly byte[] _values;
        private readonly ulong _bytesOffset;
        private readonly int _payloadBytes;
        private readonly ArrayStackCommandHeaderPacker _headerPacker;       
        private readonly ArrayCommandProtocolSettings _protocolSettings;

        public ProgramStackArraySingleWritingCommand(
            ulong bytesOffset,
            int payloadBytes,
            IEnumerable<byte> values,
            ArrayStackCommandHeaderPacker headerPacker,
            ArrayCommandProtocolSettings protocolSettings,           
            long nextInstructionNumber,
            IOnlineDebugPinShape pinShape
        )
        {
            // A byte[] argument is kept by reference, not copied; any other sequence is copied
            // here, and an empty one is rejected.
            _values = EnsureValuesArray(values);
            // payloadBytes must equal the value count, so the header length describes exactly the
            // bytes appended after it.
            EnforcePayloadBytes(_values, payloadBytes);
            _headerPacker = headerPacker ?? throw new ArgumentNullException(nameof(headerPacker));
            _protocolSettings = protocolSettings ?? throw new ArgumentNullException(nameof(protocolSettings));

            _bytesOffset = bytesOffset;
            _payloadBytes = payloadBytes;
            
            NextInstructionNumber = nextInstructionNumber;
            PinShape = pinShape;
        }

        private static byte[] EnsureValuesArray(IEnumerable<byte> values)
        {
            if (values == null)
            {
                throw new ArgumentNullException(nameof(values));
            }

            var valuesArray = values as byte[] ?? values.ToArray();
            if (valuesArray.Length == 0)
            {
                throw new ArgumentOutOfRangeException(nameof(values));
            }
            return valuesArray;
        }

        private static void EnforcePayloadBytes(byte[] values, int payloadBytes)
        {
            if (payloadBytes != values.Length)
            {
                throw new ArgumentException(nameof(payloadBytes));
            }
        }

        #region IUserProgramArrayStackCommand

        public long NextInstructionNumber { get; }

        public IOnlineDebugPinShape PinShape { get; }

        /// <summary>
        /// Output is the packer's header for offset, length and operation id, then the values in
        /// order; because this is an iterator, the header is packed again each time it is
        /// enumerated.
        /// </summary>
        public IEnumerable<byte> Pack()
        {
            foreach (var headerByte in _headerPacker.Pack(_bytesOffset, _payloadBytes, SingleWritingOperationId, _protocolSettings))
            {
                yield return headerByte;
            }

            foreach (var value in _values)
            {
                yield return value;
            }
        }

        /// <summary>
        /// There is nothing to update on acceptance, because no field changes after construction.
        /// </summary>
        public void GoToAcceptedState()
        {
        }
        #endregion IUserProgramArrayStackCommand
    }
}
