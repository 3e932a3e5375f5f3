/*
 * Selects a window of bytes, by offset and size, from a larger data sequence, and returns nothing
 * when the sequence is too short to fill it.
 */
using System.Collections.Generic;
using System.Linq;

namespace ProgramRelayFBD.DomainLayer.OnlineDebugging
{
    public sealed class DataBlockPointer : IDataBlockPointer
    {
        public DataBlockPointer(int dataOffset, int dataSize)
        {
            _dataOffset = dataOffset;
            _dataSize = dataSize;
        }
        public IEnumerable<byte> GetData(IEnumerable<byte> data)
        {
            var value = data.Skip(_dataOffset).Take(_dataSize).ToList();
            // A partial window counts as missing: offset 2 and size 4 over 5 bytes leave 3 bytes,
            // so an empty sequence comes back.
            return value.Count < _dataSize ? Enumerable.Empty<byte>() : value;
        }

        public override string ToString() => $"DataOffset={_dataOffset}, DataSize={_dataSize}";

        private readonly int _dataSize;
        private readonly int _dataOffset;
    }
}
