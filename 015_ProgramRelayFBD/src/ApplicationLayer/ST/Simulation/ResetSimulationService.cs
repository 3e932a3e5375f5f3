/*
 * Restarts simulation time for one code element while it is enabled. The timer is stopped, the
 * time source is reset, the optional panel callback receives the new current time, and a reset
 * command goes to the ST context command processor. An error result from that command is shown to
 * the user with details rather than thrown. All the work is synchronous, and the returned task is
 * always already completed.
 */
using System;
using System.Threading.Tasks;
using CommandProcessor;
using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.ApplicationLayer.Simulation;
using ProgramRelayFBD.DomainLayer.ST;
using STContext.Messages.Commands;
using STContext.Messages.CommandResults;

namespace ProgramRelayFBD.ApplicationLayer.ST.Simulation
{
    public class ResetSimulationService
    {
        readonly ITimeSource _timeSource;
        readonly ICommandProcessor _stContextProcessor;
        readonly IShowingMessage _showingMessage;
        readonly ISimulationParametersRepository _simulationParametersRepository;

        public ResetSimulationService(ITimeSource timeSource,
            ICommandProcessor stContextProcessor, IShowingMessage showingMessage,
            ISimulationParametersRepository simulationParametersRepository)
        {
            _timeSource = timeSource ?? throw new ArgumentNullException(nameof(timeSource));
            _stContextProcessor = stContextProcessor ?? throw new ArgumentNullException(nameof(stContextProcessor));
            _showingMessage = showingMessage;
            _simulationParametersRepository = simulationParametersRepository;
        }

        internal Task Reset(Action<TimeSpan>? updatePanelTimeSimulator, Guid codeElementId, ISimulationTimer simulationTimer)
        {
            SimulationParameters simulationParameters = _simulationParametersRepository.LoadByCodeElementId(codeElementId);
            if (!simulationParameters.IsEnabled)
            {
                return Task.CompletedTask;
            }

            simulationTimer.Stop();
            _timeSource.ResetTime();
            // Called after ResetTime so the panel shows the reset time; a null callback is
            // skipped.
            updatePanelTimeSimulator?.Invoke(_timeSource.GetCurrentTime());

            if (_stContextProcessor.Handle(new ResetSimulationCommand(codeElementId)) is ErrorResult res)
            {
                _showingMessage.ShowErrorMessageWithDetails(res.Exception);
            }

            return Task.CompletedTask;
        }
    }
}
