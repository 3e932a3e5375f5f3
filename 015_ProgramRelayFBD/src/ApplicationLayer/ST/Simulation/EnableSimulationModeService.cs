/*
 * Switches simulation on for one code element and wires a timer to drive step execution. Enabling
 * registers a timer callback, resets the time source, and marks the parameters enabled with the
 * largest cycle limit a uint holds. A second call while enabled does nothing. On each tick, if the
 * timer is still enabled, work is posted to the given synchronization context. There the step
 * command runs through the task launcher, which cancels any previous step before starting this
 * one, and the timer's due time is updated afterwards.
 */
using System;
using System.Threading;
using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.ApplicationLayer.Simulation;
using ProgramRelayFBD.DomainLayer.ST;

namespace ProgramRelayFBD.ApplicationLayer.ST.Simulation
{
    public class EnableSimulationModeService
    {
        readonly ITimeSource _timeSource;
        readonly ITaskLauncher _compilationTaskLauncher;
        readonly ISimulationParametersRepository _simulationParametersRepository;

        public EnableSimulationModeService(ITimeSource timeSource, ITaskLauncher compilationTaskLauncher,
            ISimulationParametersRepository simulationParametersRepository)
        {
            _timeSource = timeSource;
            _compilationTaskLauncher = compilationTaskLauncher;
            _simulationParametersRepository = simulationParametersRepository;
        }

        internal void EnableSimulationMode(
            IAsyncCommand runStepCommand,
            Guid codeElementId,
            SynchronizationContext syncContext,
            ISimulationTimer simulationTimer)
        {
            SimulationParameters simulationParameters = _simulationParametersRepository.LoadByCodeElementId(codeElementId);
            if (simulationParameters.IsEnabled)
            {
                return;
            }
            
            // The lambda captures the command, the context and the timer, so every tick reaches
            // OnTimerCallback with the same three objects.
            simulationTimer.RegisterNewCallback(() => OnTimerCallback(runStepCommand, syncContext, simulationTimer));
            _timeSource.ResetTime();
            simulationParameters.MaxTimeCycle = uint.MaxValue;
            simulationParameters.IsEnabled = true;
        }
        
        void OnTimerCallback(
            IAsyncCommand runStepCommand,
            SynchronizationContext syncContext,
            ISimulationTimer simulationTimer)
        {
            if (!simulationTimer.TimerEnabled)
            {
                return;
            }

            // Posting moves the step onto the caller's synchronization context instead of the
            // timer's thread; the state argument is unused.
            syncContext.Post(_ => OnPostCallback(runStepCommand, simulationTimer), null);
        }

        async void OnPostCallback(IAsyncCommand runStepCommand, ISimulationTimer simulationTimer)
        {
            CancellationTokenSource cancellationSource = new CancellationTokenSource();
            CancellationToken token = cancellationSource.Token;
            await _compilationTaskLauncher
                .CancelPreviousTaskAndRunNext(() => runStepCommand.ExecuteAsync(token), cancellationSource)
                .WithAggregatedExceptions();
            // This runs only after the awaited step has completed, and the token source is
            // disposed after that.
            simulationTimer.UpdateDueTime();
            cancellationSource.Dispose();
        }
    }
}
