/*
 * Sends command code 0x03 once with no arguments to switch the relay into online debugging.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Jalmenex.OnlineDebugOpenHost.Commands
{
    /// <summary>
    /// Switches the relay into online debugging.
    /// </summary>
    public sealed class StartDebugModeCommand : DebugCommand
    {
        public StartDebugModeCommand(IDebuggingTransport transport, CommandResponceParser parser) : base(transport, parser, 0x03)
        {
        }

        /// <summary>
        /// No attempt timeout provider is taken, so a NotReady answer faults the task at once
        /// instead of being repeated.
        /// </summary>
        public Task Execute(CancellationToken token) => Send(Enumerable.Empty<byte>(), token);
    }
}
