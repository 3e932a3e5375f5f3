using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Jalmenex.OnlineDebugOpenHost.Commands
{
    /// <summary>
    /// Asks for the hash of the program in the relay.
    /// </summary>
    public sealed class VerifyCommand : DebugCommand
    {
        public VerifyCommand(IDebuggingTransport transport, CommandResponceParser parser) : base(transport, parser, 0x01)
        {
        }

        public Task<byte[]> Execute(CancellationToken token) => Send(Enumerable.Empty<byte>(), token);
    }
}
