/*
 * Opens a connection to the device, checks by hash that the program on it matches the local one,
 * and reads its debug information. It returns an AllowedOnlineDebugMode built on the same
 * transport. The connection is closed before returning, on cancellation through the token
 * registration, and on any failure. Failures that arrive as AggregateException are translated by
 * their innermost cause into OnlineDebuggingException messages.
 */
using Jalmenex.General;
using Jalmenex.OnlineDebugOpenHost;
using Jalmenex.OnlineDebugOpenHost.Commands;
using ProgramRelayFBD.DomainLayer.OnlineDebugging;
using ProgramRelayFBD.InfrastructureLayer.OnlineDebugging;
using System;
using System.Threading;
using System.Threading.Tasks;
using Jalmenex.ExternalInterfaces;

namespace ProgramRelayFBD.ApplicationLayer.OnlineDebugging
{
    public sealed class StartOnlineDebugCommand
    {
        private readonly IDebuggingTransport _debuggingTransport;
        private readonly Jalmenex.Compiling.IProgramVerification _programVerification;

        public StartOnlineDebugCommand(Jalmenex.Compiling.IProgramVerification programVerification, IDebuggingTransport debuggingTransport)
        {
            _debuggingTransport = debuggingTransport;
            _programVerification = programVerification;
        }

        public async Task<AllowedOnlineDebugMode> Execute(CancellationToken token)
        {
            try
            {
                _debuggingTransport.OpenConnection();
                // Cancelling the token closes the connection; the registration is disposed when
                // the try block exits.
                using var registration = token.Register(() => _debuggingTransport.CloseConnection());
                var commandResponseParser = new CommandResponceParser();

                var hash = await new VerifyCommand(_debuggingTransport, commandResponseParser)
                    .Execute(token)
                    .WithAggregatedExceptions();

                // A hash mismatch is thrown directly rather than wrapped, so it reaches the final
                // rethrow unchanged.
                if(!_programVerification.CheckProgramByHash(hash))
                {
                    throw new OnlineDebuggingException(string.Format(Properties.Resources.ProgramsAreNotCompatible, Brand.Current.AppTitle));
                }

                var debugInfo = await new ReadDebugInfoCommand(_debuggingTransport, commandResponseParser)
                    .Execute(token)
                    .WithAggregatedExceptions();
                // The returned mode receives the transport after the connection is closed here.
                _debuggingTransport.CloseConnection();
                return new AllowedOnlineDebugMode(_debuggingTransport, debugInfo, new DataCommandAttemptTimeoutProvider());
            }
            catch(Exception exception)
            {
                // When the token was cancelled, an OperationCanceledException is thrown in place
                // of the caught error, before the explicit close.
                token.ThrowIfCancellationRequested();
                _debuggingTransport.CloseConnection();

                if(exception is AggregateException aggregateException)
                {
                    // The flattened base cause chooses the message; only the HashIsNotCorrect
                    // status drops the inner exception, while other command statuses keep it.
                    var baseException = aggregateException.Flatten().GetBaseInnerException();
                    if(baseException is DebugCommandException debugCommandException)
                    {
                        if(debugCommandException.CommandStatus == DebugCommandStatus.HashIsNotCorrect)
                        {
                            throw new OnlineDebuggingException(Properties.Resources.OnlineDebug_DeviceDoesNotContainProgram);
                        }

                        throw new OnlineDebuggingException(Properties.Resources.OnlineDebug_ShouldUpdateFirmware, baseException);
                    }
                    else if(baseException is TimeoutException or Modbus.SlaveException)
                    {
                        // Timeouts and Modbus slave exceptions map to one message without an inner
                        // exception.
                        throw new OnlineDebuggingException(Properties.Resources.OnlineDebug_ModeWasNotRunned);
                    }
                    else if(baseException is CommandNotAcceptedException or NotSupportedException)
                    {
                        throw new OnlineDebuggingException(Properties.Resources.OnlineDebug_ShouldUpdateFirmware, baseException);
                    }

                    // Any other cause is rethrown unwrapped, with its original stack trace
                    // preserved.
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo
                        .Capture(baseException)
                        .Throw();
                }

                // Non-aggregate exceptions, including the hash-mismatch one, are rethrown as
                // caught.
                throw;
            }
        }
    }
}
