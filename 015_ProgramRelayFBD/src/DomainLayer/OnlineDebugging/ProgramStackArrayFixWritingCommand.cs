/*
 * Represents a command that writes a fixed block of bytes at a byte offset in a debugged array on
 * the program stack. The constructor checks and stores the payload. Pack later emits the packed
 * header with operation id 0x02, followed by the payload bytes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalmenex.Compiling.OnlineDebugging;

namespace ProgramRelayFBD.DomainLayer.OnlineDebugging
{
    public class ProgramStackArrayFixWritingCommand : IUserProgramArrayStackCommand
    {
        /// <summary>
        /// This is the operation code passed to the header packer, and it tells this command apart
        /// from the read command (0x00) and the single-write command (0x03).
        /// </summary>
        private const byte FixWritingOperationId = 0x02;
       
        private readonly byte[] _values;   
        private readonly ulong _bytesOffset;
        private readonly int _payloadBytes;
        private readonly ArrayStackCommandHeaderPacker _headerPacker;
        private readonly ArrayCommandProtocolSettings _protocolSettings;

        public ProgramStackArrayFixWritingCommand(
            ulong bytesOffset,
            int payloadBytes,
            IEnumerable<byte> values,
            ArrayStackCommandHeaderPacker headerPacker,
            ArrayCommandProtocolSettings protocolSettings,
            long nextInstructionNumber,
            IOnlineDebugPinShape pinShape
        )
        {
            // A byte[] argument is stored as is, not copied, so later changes to that array show
            // up in Pack; any other sequence is copied once here.
            _values = EnsureValuesArray(values);
            // The declared payload length must equal the number of bytes, and there must be at
            // least one byte; for example, 4 bytes with payloadBytes 2 throws.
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

        public IEnumerable<byte> Pack()
        {
            // Header bytes come first and the raw values follow; the iterator runs the header
            // packer again on every enumeration.
            foreach (var headerByte in _headerPacker.Pack(_bytesOffset, _payloadBytes, FixWritingOperationId, _protocolSettings))
            {
                yield return headerByte;
            }

            foreach (var value in _values)
            {
                yield return value;
            }
        }

        public void GoToAcceptedState()
        {
        }
        #endregion IUserProgramArrayStackCommand
    }
}
