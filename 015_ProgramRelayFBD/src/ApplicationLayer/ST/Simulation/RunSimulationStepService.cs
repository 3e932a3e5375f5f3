/*
 * Executes one simulation cycle for a code element. When its parameters are enabled, the time
 * source advances by the configured cycle length in milliseconds. A step command then goes to the
 * ST context processor, carrying the element id as a string, the current time in ms and the
 * current date-time. The result decides whether the timer keeps running: a general error stops it
 * and shows details, a step-specific error stops it without a message, and any other result leaves
 * it running. The returned task is always already completed.
 */
using System;
using System.Threading.Tasks;
using CommandProcessor;
using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.ApplicationLayer.Simulation;
using ProgramRelayFBD.DomainLayer.ST;
using STContext.Messages.Commands;
using STContext.Messages.CommandResults;

namespace ProgramRelayFBD.ApplicationLayer.ST.Simulation;

using IDateTimeProvider = ProgramRelayFBD.ApplicationLayer.Simulation.IDateTimeProvider;

public sealed class RunSimulationStepService
{
    readonly ITimeSource _timeSource;
    readonly IDateTimeProvider _dateTimeProvider;
    readonly ICommandProcessor _stContextProcessor;
    readonly IShowingMessage _showingMessage;
    readonly ISimulationParametersRepository _simulationParametersRepository;

    public RunSimulationStepService(ITimeSource timeSource,
        IDateTimeProvider dateTimeProvider, ICommandProcessor stContextProcessor,
        IShowingMessage showingMessage, ISimulationParametersRepository simulationParametersRepository)
    {
        _timeSource = timeSource ?? throw new ArgumentNullException(nameof(timeSource));
        _dateTimeProvider = dateTimeProvider;
        _stContextProcessor = stContextProcessor ?? throw new ArgumentNullException(nameof(stContextProcessor));
        _showingMessage = showingMessage;
        _simulationParametersRepository = simulationParametersRepository;
    }

    /// <summary>
    /// The time source is read when the command is built, so the command must be created after
    /// StepTime to carry the advanced time.
    /// </summary>
    MakeSimulationStepCommand CreateCommand(string sourceFileId) =>
        new MakeSimulationStepCommand(sourceFileId, _timeSource.GetCurrentTimeInMs(), _dateTimeProvider.GetCurrentDateTime());
    
    internal Task Run(Guid codeElementId, ISimulationTimer simulationTimer)
    {
        SimulationParameters simulationParameters = _simulationParametersRepository.LoadByCodeElementId(codeElementId);
        if (!simulationParameters.IsEnabled)
        {
            return Task.CompletedTask;
        }

        _timeSource.StepTime(simulationParameters.ValueCycleMs);
        // The Guid is passed in its default string form as the command's source file id.
        CommandResult result = _stContextProcessor.Handle(CreateCommand(codeElementId.ToString()));
        return HandleResult(result, simulationTimer);
    }

    Task HandleResult(CommandResult result, ISimulationTimer simulationTimer)
    {
        if (result is ErrorResult err)
        {
            simulationTimer.Stop();
            _showingMessage.ShowErrorMessageWithDetails(err.Exception);
            return Task.CompletedTask;
        }

        if (result is MakeSimulationStepErrorResult)
        {
            simulationTimer.Stop();
            return Task.CompletedTask;
        }

        return Task.CompletedTask;
    }
}
