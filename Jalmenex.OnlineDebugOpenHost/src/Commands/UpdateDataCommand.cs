using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Jalmenex.OnlineDebugOpenHost.Commands
{
    /// <summary>
    /// Asks the relay to collect the data of the command block in the next program cycle.
    /// </summary>
    public sealed class UpdateDataCommand : DebugCommand
    {
        public UpdateDataCommand(IDebuggingTransport transport, CommandResponceParser parser) : base(transport, parser, 0x05)
        {
        }

        public Task Execute(IAttemptTimeoutProvider attemptTimeoutProvider, CancellationToken token)
            => Send(Enumerable.Empty<byte>(), attemptTimeoutProvider, token);
    }
}
