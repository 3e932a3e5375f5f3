using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DomainTemplates;
using Jalmenex.OnlineDebugOpenHost.Events;

namespace Jalmenex.OnlineDebugOpenHost.Commands
{
    /// <summary>
    /// Writes a command block into the relay fragment by fragment. Each request holds the block
    /// number, the offset of the fragment and the size of the whole block, 2 bytes each low byte
    /// first, and the fragment.
    /// </summary>
    public sealed class WriteUserProgramCommandBlock : DebugCommand
    {
        private readonly DeviceDebugInfo _debugInfo;

        /// <summary>
        /// The data of the block the relay took last; null until the first block is written.
        /// </summary>
        private byte[] _writtenData;

        public WriteUserProgramCommandBlock(IDebuggingTransport transport, CommandResponceParser parser,
            DeviceDebugInfo debugInfo) : base(transport, parser, 0x04)
        {
            _debugInfo = debugInfo ?? throw new ArgumentNullException(nameof(debugInfo));
        }

        /// <summary>
        /// A block is written when its data differs from what the relay holds.
        /// </summary>
        public bool ShouldWriteCommandBlock(IUserProgramCommandBlock commandBlock)
        {
            if (commandBlock == null)
                throw new ArgumentNullException(nameof(commandBlock));

            return _writtenData == null || !_writtenData.SequenceEqual(GetData(Pack(commandBlock)));
        }

        public async Task Execute(IUserProgramCommandBlock commandBlock, byte blockNumber,
            IAttemptTimeoutProvider attemptTimeoutProvider, CancellationToken token)
        {
            if (commandBlock == null)
                throw new ArgumentNullException(nameof(commandBlock));

            var fragments = Pack(commandBlock);
            var data = GetData(fragments);
            // An empty block is still written, so the relay drops the commands it holds.
            if (fragments.Count == 0)
                fragments.Add(new FragmentCommandBlock(Enumerable.Empty<byte>(), 0));

            foreach (var fragment in fragments)
            {
                var arguments = new[] { blockNumber, (byte)0 }
                    .Concat(BitConverter.GetBytes(fragment.Offset))
                    .Concat(BitConverter.GetBytes((ushort)data.Length))
                    .Concat(fragment.Data);
                await Send(arguments, attemptTimeoutProvider, token).ConfigureAwait(false);
            }

            _writtenData = data;
            DomainEvents.Raise(new CommandBlockWasWrited());
        }

        private List<FragmentCommandBlock> Pack(IUserProgramCommandBlock commandBlock)
            => commandBlock.Pack(_debugInfo.MaxFragmentSize).ToList();

        private static byte[] GetData(IEnumerable<FragmentCommandBlock> fragments)
            => fragments.OrderBy(fragment => fragment.Offset).SelectMany(fragment => fragment.Data).ToArray();
    }
}
