/*
 * Builds the header bytes of an array stack command. It emits the two base address bytes, then a
 * command byte that combines the encoded payload length, the operation id and a stack selection
 * flag, then any extension address bytes. ArrayCommandProtocolSettings splits the address and
 * encodes the length, so the header length matches its HeaderSize. Pack is an iterator, so its
 * checks and their exceptions run only when the result is enumerated.
 */
using System;
using System.Collections.Generic;

namespace ProgramRelayFBD.DomainLayer.OnlineDebugging
{
    public class ArrayStackCommandHeaderPacker
    {
        /// <summary>
        /// Command byte bits 0 to 2 hold the payload length exponent.
        /// </summary>
        private const int PayloadLengthShift = 0;
        private const byte PayloadLengthMask = 0x07;

        /// <summary>
        /// Bits 3 to 6 hold the operation id; higher bits of the id are masked off.
        /// </summary>
        private const int OperationShift = 3;
        private const byte OperationMask = 0x0F;

        /// <summary>
        /// Bit 7 is always set, which selects the stack.
        /// </summary>
        private const byte StackSelectionOperator = 1;
        private const int StackSelectionShift = 7;
        private const byte StackSelectionMask = 0x01;

        public IEnumerable<byte> Pack(
            ulong bytesOffset,
            int payloadBytes,
            byte operationId,
            ArrayCommandProtocolSettings protocolSettings)
        {
            if (protocolSettings == null)
            {
                throw new ArgumentNullException(nameof(protocolSettings));
            }

            byte encodedLength = protocolSettings.EncodePayloadBytes(
                payloadBytes);

            byte[] baseAddress = protocolSettings.PackBaseAddress(
                bytesOffset);

            byte[] extensionAddressBytes = protocolSettings.PackExtensionAddress(
                bytesOffset);

            foreach (byte addressByte in baseAddress)
            {
                yield return addressByte;
            }

            yield return PackCommandByte(
                encodedLength,
                operationId);

            foreach (byte extensionAddressByte in extensionAddressBytes)
            {
                yield return extensionAddressByte;
            }
        }

        /// <summary>
        /// Example: 16 payload bytes (exponent 4) and operation 2 give 4 | 2 &lt;&lt; 3 | 1
        /// &lt;&lt; 7 = 0x94.
        /// </summary>
        private static byte PackCommandByte(
            byte encodedLength,
            byte operationId)
        {
            return (byte)(
                PackBits(
                    encodedLength,
                    PayloadLengthShift,
                    PayloadLengthMask) |

                PackBits(
                    operationId,
                    OperationShift,
                    OperationMask) |

                PackBits(
                    StackSelectionOperator,
                    StackSelectionShift,
                    StackSelectionMask));
        }

        /// <summary>
        /// Masks before shifting, so an oversized value cannot spill into a neighbouring field.
        /// </summary>
        private static int PackBits(
            byte value,
            int shift,
            byte mask)
        {
            return (value & mask) << shift;
        }
    }
}
