using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Jalmenex.OnlineDebugOpenHost.Commands
{
    /// <summary>
    /// Asks for the hash of the program in the relay: 4 bytes, low byte first.
    /// </summary>
    public sealed class VerifyCommand : DebugCommand
    {
        public VerifyCommand(IDebuggingTransport transport, CommandResponceParser parser) : base(transport, parser, 0x01)
        {
        }

        public async Task<uint> Execute(CancellationToken token)
        {
            var data = await Send(Enumerable.Empty<byte>(), token).ConfigureAwait(false);
            if (data.Length < 4)
                throw new InvalidResponseException();

            return BitConverter.ToUInt32(data, 0);
        }
    }
}
