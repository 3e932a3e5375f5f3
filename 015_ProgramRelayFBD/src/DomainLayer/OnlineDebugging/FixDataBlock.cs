/*
 * Serves the same stored byte array on every call, ignoring the data it is given.
 */
using System.Collections.Generic;

namespace ProgramRelayFBD.DomainLayer.OnlineDebugging
{
    public sealed class FixDataBlock : IDataBlockPointer
    {
        public FixDataBlock(byte[] fixedData) => _fixedData = fixedData;
        public IEnumerable<byte> GetData(IEnumerable<byte> data) => _fixedData;

        private readonly byte[] _fixedData;
    }
}
