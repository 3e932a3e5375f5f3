/*
 * Opens the start-online-debug dialog through an injected view and lets that view cancel it. Each
 * call wraps the verification and transport in a StartOnlineDebugCommand. It also passes the owner
 * window, the presenter itself and a token from the shared cancellation source.
 */
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Jalmenex.Compiling;
using Jalmenex.OnlineDebugOpenHost;
using ProgramRelayFBD.ApplicationLayer.OnlineDebugging;
using ProgramRelayFBD.DomainLayer.OnlineDebugging;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.OnlineDebugging
{
    public sealed class StartOnlineDebugPresenter : IStartOnlineDebugPresenter
    {
        private readonly IWin32Window _owner;
        private readonly IShowStartOnlineDebugView _showStartOnlineDebugView;
        /// <summary>
        /// Shared across calls. Once cancelled, it stays cancelled, so every later dialog receives
        /// a token that is already cancelled.
        /// </summary>
        private readonly CancellationTokenSource _cancellationTokenSource;

        public StartOnlineDebugPresenter(
            IShowStartOnlineDebugView showStartOnlineDebugView,
            IWin32Window owner,
            CancellationTokenSource cancellationTokenSource)
        {
            _showStartOnlineDebugView = showStartOnlineDebugView;
            _owner = owner;
            _cancellationTokenSource = cancellationTokenSource;
        }

        public Task<AllowedOnlineDebugMode> ShowStartOnlineDebugDialog(
            IProgramVerification programVerification,
            IDebuggingTransport debuggingTransport)
        {
            var command = new StartOnlineDebugCommand(programVerification, debuggingTransport);
            return _showStartOnlineDebugView.ShowDialog(
                command,
                _owner,
                this,
                _cancellationTokenSource.Token);
        }

        /// <summary>
        /// Signals the token that was handed to every dialog opened by this presenter.
        /// </summary>
        public void Cancel()
        {
            _cancellationTokenSource.Cancel();
        }
    }
}
