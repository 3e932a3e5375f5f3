using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Jalmenex.OnlineDebugOpenHost.Commands
{
    /// <summary>
    /// Reads the next part of the collected data: the number of the command block it belongs to,
    /// its offset in the data (2 bytes, low byte first) and its bytes. The last part has offset
    /// zero; an empty part means there is nothing more.
    /// </summary>
    public sealed class ReadDataCommand : DebugCommand
    {
        public ReadDataCommand(IDebuggingTransport transport, CommandResponceParser parser) : base(transport, parser, 0x06)
        {
        }

        public async Task<(byte BlockNumber, ushort DataOffset, byte[] Data)> Execute(
            IAttemptTimeoutProvider attemptTimeoutProvider, CancellationToken token)
        {
            var data = await Send(Enumerable.Empty<byte>(), attemptTimeoutProvider, token).ConfigureAwait(false);
            if (data.Length < 3)
                throw new InvalidResponseException();

            return (data[0], BitConverter.ToUInt16(data, 1), data.Skip(3).ToArray());
        }
    }
}
