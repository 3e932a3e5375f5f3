using System;
using System.Collections.Generic;
using System.Linq;

namespace Jalmenex.STLanguage.Domain.Compilation
{
    /// <summary>
    /// The emitted code of every network, read by byte address within a network.
    /// </summary>
    public class CompiledProgramCode
    {
        private readonly IReadOnlyDictionary<int, byte[]> _networks;

        public CompiledProgramCode(IEnumerable<PCodeNetwork> networks)
        {
            _networks = networks.ToDictionary(item => item.ProgramNetwork.Number, item => item.Emit());
        }

        public bool HasNetwork(int networkNumber)
        {
            return _networks.ContainsKey(networkNumber);
        }

        /// <summary>
        /// The 16-bit code word at the address.
        /// </summary>
        public ushort GetCode(uint address, int networkNumber)
        {
            return BitConverter.ToUInt16(_networks[networkNumber], (int)address);
        }

        /// <summary>
        /// Two code words as one value: the word at the address is the low half, the next one the
        /// high half.
        /// </summary>
        public uint GetCode32(uint address, int networkNumber)
        {
            return BitConverter.ToUInt32(_networks[networkNumber], (int)address);
        }
    }
}
