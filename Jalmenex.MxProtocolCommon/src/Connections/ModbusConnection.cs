/*
 * Moves parameters and files between the host and the holding registers of one slave, through the
 * Modbus master passed to each call. A parameter is split into chunks that each fit one write or
 * one read request, at consecutive addresses. The bytes map to registers high byte first through
 * ToRegisters and ToBytes. The generic overloads only pass the value through a converter. A file
 * is encrypted or decrypted with the crypter when a password is given, then moved block by block
 * through the single file register. The only state is the slave address and crypter fixed in the
 * constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Jalmenex.MxProtocolCommon.Cryptography;
using Jalmenex.MxProtocolCommon.DataConverters;
using Modbus.Device;

namespace Jalmenex.MxProtocolCommon.Connections
{
    /// <summary>
    /// Reads and writes holding registers of one slave; files go through a window of registers.
    /// </summary>
    /// <remarks>
    /// A file is sent in blocks of at most <see cref="BlockSize"/> bytes. Each block is written at
    /// the file register as its number, the number of its bytes and the bytes; the last block has
    /// the top bit of its number set. To read, the host writes the number of the block it wants at
    /// the file register and reads the block back from there in the same form.
    /// </remarks>
    public sealed class ModbusConnection : IModbusConnection
    {
        /// <summary>
        /// Function 3 reads 125 registers at most.
        /// </summary>
        private const int MaxReadRegisters = 125;

        /// <summary>
        /// Function 16 writes 123 registers at most.
        /// </summary>
        private const int MaxWriteRegisters = 123;

        /// <summary>
        /// These are the block number, with the last-block flag, and the count of data bytes.
        /// </summary>
        private const int BlockHeaderRegisters = 2;

        /// <summary>
        /// (123 - 2) * 2 = 242 bytes, so a header plus a full block fills exactly one 123-register
        /// write.
        /// </summary>
        private const int BlockSize = (MaxWriteRegisters - BlockHeaderRegisters) * 2;

        /// <summary>
        /// Block numbers must stay below 0x8000 to keep this bit free.
        /// </summary>
        private const ushort LastBlockFlag = 0x8000;

        private readonly byte _slaveAddress;
        private readonly MxDesCrypter _crypter;

        public ModbusConnection(byte slaveAddress, MxDesCrypter crypter)
        {
            _slaveAddress = slaveAddress;
            // The crypter is required even when no password will be used.
            _crypter = crypter ?? throw new ArgumentNullException(nameof(crypter));
        }

        public async Task WriteParameter(byte[] data, IModbusMaster master, ushort register, CancellationToken token = default)
        {
            if (data == null)
                throw new ArgumentNullException(nameof(data));
            if (master == null)
                throw new ArgumentNullException(nameof(master));

            var registers = ToRegisters(data);
            // For example, 300 registers go as writes of 123, 123 and 54 at register, register +
            // 123 and register + 246. Chunks sent before a cancellation stay written.
            for (var offset = 0; offset < registers.Length; offset += MaxWriteRegisters)
            {
                token.ThrowIfCancellationRequested();
                await master.WriteMultipleRegistersAsync(_slaveAddress, (ushort)(register + offset),
                    registers.Skip(offset).Take(MaxWriteRegisters).ToArray()).ConfigureAwait(false);
            }
        }

        public Task WriteParameter<T>(T data, IModbusMaster master, ushort register, IModbusValueConverter<T> converter,
            CancellationToken token = default)
        {
            if (converter == null)
                throw new ArgumentNullException(nameof(converter));

            return WriteParameter(converter.ConvertBack(data), master, register, token);
        }

        public async Task<byte[]> ReadParameter(IModbusMaster master, ushort register, ushort dataLength,
            CancellationToken token = default)
        {
            if (master == null)
                throw new ArgumentNullException(nameof(master));

            // A length of zero sends no request and returns an empty array.
            var registers = new List<ushort>(dataLength);
            while (registers.Count < dataLength)
            {
                token.ThrowIfCancellationRequested();
                // For example, 300 registers are read as 125, 125 and 50. Each read starts after
                // the registers already collected.
                var count = (ushort)Math.Min(MaxReadRegisters, dataLength - registers.Count);
                registers.AddRange(await master.ReadHoldingRegistersAsync(_slaveAddress,
                    (ushort)(register + registers.Count), count).ConfigureAwait(false));
            }

            token.ThrowIfCancellationRequested();
            // This gives two bytes per register, so the result has 2 * dataLength bytes.
            return ToBytes(registers);
        }

        public async Task<T> ReadParameter<T>(IModbusMaster master, ushort register, ushort dataLength,
            IModbusValueConverter<T> converter, CancellationToken token = default)
        {
            if (converter == null)
                throw new ArgumentNullException(nameof(converter));

            return converter.Convert(await ReadParameter(master, register, dataLength, token).ConfigureAwait(false));
        }

        public async Task WriteFile(byte[] file, IModbusMaster master, ushort register, string password = null,
            CancellationToken token = default, Action<int> progressReporter = null)
        {
            if (file == null)
                throw new ArgumentNullException(nameof(file));
            if (master == null)
                throw new ArgumentNullException(nameof(master));

            // Only null skips encryption; an empty password still encrypts.
            var data = password == null ? file : _crypter.Encrypt(file, password);
            // This rounds up: 500 bytes give 3 blocks of 242, 242 and 16 bytes. The minimum of 1
            // means an empty file still sends one flagged block of zero bytes.
            var blockCount = Math.Max(1, (data.Length + BlockSize - 1) / BlockSize);
            for (var blockNumber = 0; blockNumber < blockCount; blockNumber++)
            {
                token.ThrowIfCancellationRequested();
                var block = data.Skip(blockNumber * BlockSize).Take(BlockSize).ToList();
                var header = new[]
                {
                    (ushort)(blockNumber | (blockNumber == blockCount - 1 ? LastBlockFlag : 0)),
                    (ushort)block.Count
                };
                // The bytes of a block fill its registers from the start.
                if (block.Count % 2 != 0)
                    block.Add(0);
                // Every block goes to the same register, with its header in front, as a single
                // write.
                await master.WriteMultipleRegistersAsync(_slaveAddress, register,
                    header.Concat(ToRegisters(block.ToArray())).ToArray()).ConfigureAwait(false);
                // For three blocks this reports 33, 66 and 100.
                progressReporter?.Invoke((blockNumber + 1) * 100 / blockCount);
            }
        }

        public async Task<byte[]> ReadFile(IModbusMaster master, ushort register, string password = null,
            CancellationToken token = default)
        {
            if (master == null)
                throw new ArgumentNullException(nameof(master));

            var data = new List<byte>();
            for (ushort blockNumber = 0; ; blockNumber++)
            {
                token.ThrowIfCancellationRequested();
                // A block is requested by writing its bare number, without the flag, as one
                // register.
                await master.WriteMultipleRegistersAsync(_slaveAddress, register, new[] { blockNumber })
                    .ConfigureAwait(false);
                // This reads the largest possible block, 2 + 121 = 123 registers, which stays
                // within the read limit.
                var block = await master.ReadHoldingRegistersAsync(_slaveAddress, register,
                    BlockHeaderRegisters + BlockSize / 2).ConfigureAwait(false);

                // The reply must echo the requested number once the flag is masked off, and claim
                // at most 242 bytes.
                if ((block[0] & ~LastBlockFlag) != blockNumber || block[1] > BlockSize)
                    throw new InvalidOperationException($"Устройство вернуло блок {block[0] & ~LastBlockFlag} длиной {block[1]} вместо блока {blockNumber}.");

                // Only the counted bytes are kept, which drops the pad byte of an odd block.
                data.AddRange(ToBytes(block.Skip(BlockHeaderRegisters)).Take(block[1]));
                // Reading stops only at a flagged block.
                if ((block[0] & LastBlockFlag) != 0)
                    break;
            }

            token.ThrowIfCancellationRequested();
            var file = data.ToArray();
            // Decryption runs once over all the joined blocks.
            return password == null ? file : _crypter.Decrypt(file, password);
        }

        /// <summary>
        /// An odd number of bytes gets a zero high byte in its first register, as a number does.
        /// </summary>
        private static ushort[] ToRegisters(byte[] data)
        {
            // For example, {0x12, 0x34, 0x56} becomes {0x00, 0x12, 0x34, 0x56}, which gives the
            // registers 0x0012 and 0x3456.
            var bytes = data.Length % 2 == 0 ? data : new byte[] { 0 }.Concat(data).ToArray();
            var registers = new ushort[bytes.Length / 2];
            for (var i = 0; i < registers.Length; i++)
            {
                registers[i] = (ushort)(bytes[i * 2] << 8 | bytes[i * 2 + 1]);
            }

            return registers;
        }

        private static byte[] ToBytes(IEnumerable<ushort> registers)
        {
            // Each register yields its high byte and then its low byte, so 0x1234 gives 0x12,
            // 0x34.
            return registers.SelectMany(item => new[] { (byte)(item >> 8), (byte)item }).ToArray();
        }
    }
}
