/*
 * Starts and stops online debugging for a scheme view. Starting builds the user program and asks
 * the presenter's dialog for an allowed debug mode for that program and transport. It then
 * switches the view into debug mode with the event handlers and finally starts the debug mode.
 * Each awaited step is wrapped so that a failure surfaces as an AggregateException, which is then
 * sorted by its innermost cause. Stopping only delegates to the view.
 */
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.Simulation;
using ProgramRelayFBD.DomainLayer.OnlineDebugging;
using ProgramRelayFBD.DomainLayer.ST.Events;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace ProgramRelayFBD.ApplicationLayer.OnlineDebugging
{
    public sealed class OnlineDebuggingService
    {
        public async Task EnableOnlineDebugModeAsync(
            IOnlineDebuggingSchemeView debuggingSchemeView,
            DebuggingSettingsViewModel debugSettingsViewModel,
            DomainTemplates.IDomainEventHandler<FunctionBuildingStartedEvent> stFunctionBuildingEventHandler,
            DomainTemplates.IDomainEventHandler<FunctionBlockBuildingStartedEvent> stFunctionBlockBuildingEventHandler,
            Jalmenex.OnlineDebugOpenHost.IDebuggingTransport debuggingTransport,
            IStartOnlineDebugPresenter startOnlineDebugPresenter,
            CancellationTokenSource cancellationTokenSource)
        {
            if(debuggingSchemeView == null)
            {
                throw new ArgumentNullException(nameof(debuggingSchemeView));
            }

            try
            {
                var programItem = await debuggingSchemeView.CreateUserPrograms(cancellationTokenSource.Token).WithAggregatedExceptions();
                var allowedOnlineDebugMode = await startOnlineDebugPresenter.ShowStartOnlineDebugDialog(programItem, debuggingTransport).WithAggregatedExceptions();

                // The view is switched before StartDebugMode is awaited, so it is already in debug
                // mode when the session starts.
                debuggingSchemeView.EnableOnlineDebuggingMode(programItem, allowedOnlineDebugMode, debugSettingsViewModel, stFunctionBuildingEventHandler, stFunctionBlockBuildingEventHandler);
                await allowedOnlineDebugMode.StartDebugMode(cancellationTokenSource.Token).WithAggregatedExceptions();
            }
            catch(AggregateException incomingException)
            {
                // Flatten plus GetBaseException reduce nested aggregates to the innermost cause; a
                // compiler failure becomes an OnlineDebuggingException with the compilation
                // message.
                var exception = incomingException.Flatten().GetBaseException();
                if(exception is CompilerException)
                {
                    throw new DomainLayer.OnlineDebugging.OnlineDebuggingException(Properties.Resources.OnlineDebug_CompilationWasUnsuccessful, exception);
                }

                // A debug command failure with ProgramIsChanged status rethrows the original
                // aggregate; a command failure with any other status falls through to the final
                // rethrow.
                if(exception is Jalmenex.OnlineDebugOpenHost.DebugCommandException debugCommandException)
                {
                    if(debugCommandException.CommandStatus == Jalmenex.OnlineDebugOpenHost.Commands.DebugCommandStatus.ProgramIsChanged)
                    {
                        throw;
                    }
                }
                else if(exception is Jalmenex.OnlineDebugOpenHost.InvalidResponseException or UnauthorizedAccessException)
                {
                    // Invalid responses and access denials become an OnlineDebuggingException
                    // carrying the cause's own message.
                    throw new DomainLayer.OnlineDebugging.OnlineDebuggingException(exception.Message, exception);
                }

                // Every unmapped cause is rethrown as the original AggregateException, not as the
                // unwrapped base exception.
                throw;
            }
        }

        public void DisableOnlineDebugMode(IOnlineDebuggingSchemeView debuggingSchemeView)
        {
            (debuggingSchemeView ?? throw new ArgumentNullException(nameof(debuggingSchemeView)))
                .DisableOnlineDebuggingMode();
        }
    }
}
