// Stand-in for the online debugging of a programmable relay: the requests of Modbus function 0x41
// (the function code, the data length high byte first, the data), each a debug command code and
// its arguments, answered with the code, a status and the data. The relay holds the code of the
// user program that was written to it (its CRC-32 is the hash the program checks), a command
// block that the program writes, and the values on the program's stack by instruction number:
// a reading command (instruction << 1 | 1, 2 bytes) reads 4 bytes, a writing command (instruction
// << 1, a byte of kind and stack cell, 4 bytes of value) sets them; a no-operation (instruction
// << 1, 0xA0) is skipped. Arrays are not served.
namespace RelayStandIn
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public sealed class OnlineDebugSide
    {
        private const byte Success = 0;
        private const byte HashIsNotCorrect = 5;

        private readonly List<byte> _block = new List<byte>();
        private byte _blockNumber;
        private byte[] _data = new byte[0];
        private int[] _reads = new int[0];

        /// <summary>
        /// The code of the user program in the relay; null while it holds none.
        /// </summary>
        public byte[] Program { get; set; }

        /// <summary>
        /// The values on the program's stack after each instruction, as the running program leaves them.
        /// </summary>
        public Dictionary<int, int> StackValues { get; } = new Dictionary<int, int>();

        public int CommandBufferSize { get; set; } = 1024;

        public int MaxFragmentSize { get; set; } = 200;

        /// <summary>
        /// The instructions after which the last cycle read the stack for the program.
        /// </summary>
        public int[] ReadInstructions => _reads;

        /// <summary>
        /// True once the program has switched the relay into online debugging.
        /// </summary>
        public bool Started { get; private set; }

        /// <summary>
        /// The answer to the frame of function 0x41: unit, function, length, data.
        /// </summary>
        internal byte[] Answer(byte[] frame)
        {
            var request = frame.Skip(4).Take(frame[2] << 8 | frame[3]).ToArray();
            var answer = Run(request[0], request.Skip(1).ToArray());
            return new[] { frame[0], frame[1], (byte)(answer.Count >> 8), (byte)answer.Count }.Concat(answer).ToArray();
        }

        private List<byte> Run(byte code, byte[] arguments)
        {
            var answer = new List<byte> { code, Success };
            switch (code)
            {
                case 0x01:
                    if (Program == null)
                        answer[1] = HashIsNotCorrect;
                    else
                        answer.AddRange(BitConverter.GetBytes(Crc32(Program)));
                    break;
                case 0x02:
                    answer.AddRange(BitConverter.GetBytes((ushort)CommandBufferSize));
                    answer.AddRange(BitConverter.GetBytes((ushort)MaxFragmentSize));
                    break;
                case 0x03:
                    Started = true;
                    break;
                case 0x04:
                    var offset = BitConverter.ToUInt16(arguments, 2);
                    var size = BitConverter.ToUInt16(arguments, 4);
                    if (offset == 0)
                        _block.Clear();
                    _block.AddRange(arguments.Skip(6));
                    if (_block.Count >= size)
                        _blockNumber = arguments[0];
                    break;
                case 0x05:
                    lock (StackValues)
                        _data = RunBlock();
                    break;
                case 0x06:
                    answer.Add(_blockNumber);
                    answer.AddRange(BitConverter.GetBytes((ushort)0));
                    answer.AddRange(_data);
                    break;
                default:
                    return new List<byte> { (byte)(code | 0x80) };
            }
            return answer;
        }

        /// <summary>
        /// One cycle of the program with the command block: the writes set their values, the reads
        /// give theirs in the order of the block.
        /// </summary>
        private byte[] RunBlock()
        {
            var data = new List<byte>();
            var reads = new List<int>();
            for (var i = 0; i + 1 < _block.Count;)
            {
                var word = BitConverter.ToUInt16(_block.ToArray(), i);
                var instruction = word >> 1;
                if ((word & 1) != 0)
                {
                    StackValues.TryGetValue(instruction, out var value);
                    data.AddRange(BitConverter.GetBytes(value));
                    reads.Add(instruction);
                    i += 2;
                    continue;
                }
                if ((_block[i + 2] & 0xE0) == 0xA0)
                {
                    i += 3;
                    continue;
                }
                StackValues[instruction] = BitConverter.ToInt32(_block.ToArray(), i + 3);
                i += 7;
            }
            _reads = reads.ToArray();
            return data.ToArray();
        }

        private static uint Crc32(IEnumerable<byte> bytes)
        {
            var crc = uint.MaxValue;
            foreach (var item in bytes)
            {
                crc ^= item;
                for (var bit = 0; bit < 8; bit++)
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            return ~crc;
        }
    }
}
