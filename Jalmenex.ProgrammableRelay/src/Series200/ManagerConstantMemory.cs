using System;
using System.Collections.Generic;
using System.Linq;

namespace Jalmenex.ProgrammableRelay.Series200
{
    /// <summary>
    /// The constant memory of a device: the blocks of data that the program and the screens read,
    /// numbered from 0 in the order they are written.
    /// </summary>
    public sealed class ManagerConstantMemory
    {
        private readonly List<byte[]> _blocks = new List<byte[]>();

        public void Write(IList<byte> data)
        {
            _blocks.Add((data ?? throw new ArgumentNullException(nameof(data))).ToArray());
        }

        /// <summary>
        /// Number of the block written last.
        /// </summary>
        public uint GetLastId()
        {
            if (_blocks.Count == 0)
            {
                throw new InvalidOperationException("Nothing is written to the constant memory yet.");
            }

            return (uint)(_blocks.Count - 1);
        }
    }
}
