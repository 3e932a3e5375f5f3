using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Jalmenex.OnlineDebugOpenHost.Commands
{
    /// <summary>
    /// Sends one kind of debug command and returns the data of the answer.
    /// </summary>
    public abstract class DebugCommand
    {
        private readonly IDebuggingTransport _transport;
        private readonly CommandResponceParser _parser;
        private readonly byte _commandCode;

        protected DebugCommand(IDebuggingTransport transport, CommandResponceParser parser, byte commandCode)
        {
            _transport = transport ?? throw new ArgumentNullException(nameof(transport));
            _parser = parser ?? throw new ArgumentNullException(nameof(parser));
            _commandCode = commandCode;
        }

        protected async Task<byte[]> Send(IEnumerable<byte> arguments, CancellationToken token)
        {
            var response = await _transport.SendData(new[] { _commandCode }.Concat(arguments).ToArray(), token)
                .ConfigureAwait(false);
            return _parser.Parse(_commandCode, response);
        }

        /// <summary>
        /// Repeats the command after each pause of the provider while the relay answers that it is
        /// not ready; the last such answer is thrown.
        /// </summary>
        protected async Task<byte[]> Send(IEnumerable<byte> arguments, IAttemptTimeoutProvider attemptTimeoutProvider,
            CancellationToken token)
        {
            if (attemptTimeoutProvider == null)
                throw new ArgumentNullException(nameof(attemptTimeoutProvider));

            var request = arguments.ToArray();
            foreach (var timeout in attemptTimeoutProvider.GetTimeoutBetweenAttempts())
            {
                try
                {
                    return await Send(request, token).ConfigureAwait(false);
                }
                catch (DebugCommandException exception) when (exception.CommandStatus == DebugCommandStatus.NotReady)
                {
                    await Task.Delay(timeout, token).ConfigureAwait(false);
                }
            }

            return await Send(request, token).ConfigureAwait(false);
        }
    }
}
