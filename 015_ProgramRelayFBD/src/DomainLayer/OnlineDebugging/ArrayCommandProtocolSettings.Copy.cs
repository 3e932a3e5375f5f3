/*
 * Fixes the byte layout of array read and write commands for online debugging: two base address
 * bytes, one command byte, then any extension address bytes, followed by the payload. The
 * constructor requires an address width of 1 to 63 bits, with any bits beyond the first 15 added
 * in whole bytes, and caps the payload size exponent at 7, which is 128 bytes. Payload sizes are
 * powers of two and travel as their exponent. Byte offsets are checked against the address width,
 * then split into a 15-bit base part and a least-significant-first extension part.
 */
using System;

namespace ProgramRelayFBD.DomainLayer.OnlineDebugging
{
    public sealed class ArrayCommandProtocolSettings
    {
        public const int MinAddressBits = 1;
        public const byte DefaultMaxPayloadPower = 7;

        /// <summary>
        /// The base address bytes carry 15 address bits, not 16, because the first byte gives its
        /// lowest bit to the command selector.
        /// </summary>
        public const int BaseAddressBits = 15;
        public const int BaseAddressBytes = 2;

        /// <summary>
        /// Written into bit 0 of the first base address byte by PackBaseAddress.
        /// </summary>
        private const byte LongCommandSelector = 0;

        public long MaxRamSize { get; }
        public int AddressBits { get; }

        public int AddressBytes
        {
            get
            {
                return BaseAddressBytes + ExtensionAddressBytes;
            }
        }

        public int ExtensionAddressBytes
        {
            get
            {
                // Rounds the bits beyond the base 15 up to whole bytes; the constructor makes that
                // remainder a multiple of 8. Example: 23 address bits give (23 - 15 + 7) / 8 = 1
                // extension byte, and any width of 15 or fewer gives 0.
                return Math.Max(0, (AddressBits - BaseAddressBits + 7) / 8);
            }
        }

        public int HeaderSize
        {
            get
            {
                // Two base address bytes, the command byte, then the extension bytes; with 23
                // address bits this is 4.
                return BaseAddressBytes + 1 + ExtensionAddressBytes;
            }
        }

        public int CommandByteIndex
        {
            get
            {
                // The command byte follows the two base address bytes, in the same order the
                // header packer emits them.
                return BaseAddressBytes;
            }
        }

        public int PayloadStartIndex
        {
            get
            {
                return HeaderSize;
            }
        }

        public byte MaxPayloadPower { get; }

        public int MaxPayloadBytesPerCommand
        {
            get
            {
                // With the default exponent of 7 this is 128 bytes.
                return 1 << MaxPayloadPower;
            }
        }

        public ArrayCommandProtocolSettings(
            long maxRamSize,
            int addressBits,
            byte maxPayloadPower = DefaultMaxPayloadPower)
        {
            if (maxRamSize < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(maxRamSize));
            }

            if (addressBits < MinAddressBits || addressBits > 63)
            {
                throw new ArgumentOutOfRangeException(nameof(addressBits));
            }

            // Widths above 15 must add whole bytes: 23 and 31 pass, 20 throws.
            if (addressBits > BaseAddressBits && (addressBits - BaseAddressBits) % 8 != 0)
            {
                throw new ArgumentOutOfRangeException(nameof(addressBits));
            }

            // The exponent must fit the three-bit length field of the command byte, so 7 is the
            // ceiling.
            if (maxPayloadPower > DefaultMaxPayloadPower)
            {
                throw new ArgumentOutOfRangeException(nameof(maxPayloadPower));
            }

            MaxRamSize = maxRamSize;
            AddressBits = addressBits;
            MaxPayloadPower = maxPayloadPower;
        }

        /// <summary>
        /// Inverse of EncodePayloadBytes: an encoded 4 gives 16 bytes, and anything above
        /// MaxPayloadPower throws.
        /// </summary>
        public int DecodePayloadBytes(byte encodedPower)
        {
            if (encodedPower > MaxPayloadPower)
            {
                throw new ArgumentOutOfRangeException(nameof(encodedPower));
            }

            return 1 << encodedPower;
        }

        /// <summary>
        /// Returns log2 of a power-of-two size, e.g. 16 gives 4; zero, negative, oversized or
        /// non-power-of-two sizes throw.
        /// </summary>
        public byte EncodePayloadBytes(int payloadBytes)
        {
            if (payloadBytes <= 0 || payloadBytes > MaxPayloadBytesPerCommand)
            {
                throw new ArgumentOutOfRangeException(nameof(payloadBytes));
            }

            // x & (x - 1) clears the lowest set bit, so the result is zero only when a single bit
            // is set: 8 & 7 = 0, but 12 & 11 = 8.
            if ((payloadBytes & (payloadBytes - 1)) != 0)
            {
                throw new ArgumentException("Payload bytes must be a power of two", nameof(payloadBytes));
            }

            byte encodedPower = 0;
            int value = payloadBytes;

            // Counts right shifts until 1 remains: 16, 8, 4, 2, 1 takes four steps.
            while (value > 1)
            {
                value >>= 1;
                encodedPower++;
            }

            return encodedPower;
        }

        /// <summary>
        /// The low 7 bits of the offset go to bits 1 to 7 of the first byte, with the selector in
        /// bit 0, and bits 7 to 14 form the second byte. Example: offset 300 (0x12C) gives 0x58 and
        /// 0x02.
        /// </summary>
        public byte[] PackBaseAddress(ulong byteOffset)
        {
            ValidateByteOffset(byteOffset);

            return new[]
            {
                (byte)(((byteOffset & 0x7Ful) << 1) | LongCommandSelector),
                (byte)((byteOffset >> 7) & 0xFFul)
            };
        }

        /// <summary>
        /// Takes bits from 15 upward, least significant byte first, and returns an empty array when
        /// the width has no extension bytes. Example: with 23 bits, offset 0x12345 shifted right by
        /// 15 is 2, giving the single byte 0x02.
        /// </summary>
        public byte[] PackExtensionAddress(ulong byteOffset)
        {
            ValidateByteOffset(byteOffset);

            var result = new byte[ExtensionAddressBytes];
            ulong value = byteOffset >> BaseAddressBits;

            for (int i = 0; i < result.Length; i++)
            {
                result[i] = (byte)(value & 0xFFul);
                value >>= 8;
            }

            return result;
        }

        private ulong GetMaxAddressValue()
        {
            // AddressBits is at most 63, so the shift stays inside a ulong; a width of 15 gives
            // 32767.
            return (1ul << AddressBits) - 1UL;
        }

        private void ValidateByteOffset(ulong byteOffset)
        {
            // Offsets above the width's all-ones value throw, so neither packer drops high bits
            // without notice.
            if (byteOffset > GetMaxAddressValue())
            {
                throw new ArgumentOutOfRangeException(nameof(byteOffset));
            }
        }
    }
}
