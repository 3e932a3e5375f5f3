using System;
using System.Collections.Generic;
using System.Linq;

namespace Jalmenex.OnlineDebugOpenHost
{
    /// <summary>
    /// A part of a command block and its offset from the start of the block.
    /// </summary>
    public sealed class FragmentCommandBlock
    {
        /// <summary>
        /// The data is copied, so the caller may reuse its buffer.
        /// </summary>
        public FragmentCommandBlock(IEnumerable<byte> data, ushort offset)
        {
            Data = (data ?? throw new ArgumentNullException(nameof(data))).ToArray();
            Offset = offset;
        }

        public byte[] Data { get; }

        public ushort Offset { get; }
    }
}
