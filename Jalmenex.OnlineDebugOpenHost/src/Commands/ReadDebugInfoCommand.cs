using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Jalmenex.OnlineDebugOpenHost.Commands
{
    /// <summary>
    /// Asks for the sizes the relay takes: the command buffer and the data of one write request,
    /// 2 bytes each, low byte first.
    /// </summary>
    public sealed class ReadDebugInfoCommand : DebugCommand
    {
        public ReadDebugInfoCommand(IDebuggingTransport transport, CommandResponceParser parser) : base(transport, parser, 0x02)
        {
        }

        public async Task<DeviceDebugInfo> Execute(CancellationToken token)
        {
            var data = await Send(Enumerable.Empty<byte>(), token).ConfigureAwait(false);
            if (data.Length < 4)
                throw new InvalidResponseException();

            return new DeviceDebugInfo(BitConverter.ToUInt16(data, 0), BitConverter.ToUInt16(data, 2));
        }
    }
}
