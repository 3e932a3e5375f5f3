/*
 * Switches simulation to runtime mode by starting the simulation timer, skipped when none was
 * given. It then publishes SimulationModeChangedEvent with SimulationMode.Runtime through the
 * event aggregator.
 */
using ProgramRelayFbd.Messages.Events.Simulator;

namespace ProgramRelayFBD.ApplicationLayer.Simulation;

public sealed class StartRuntimeModeService
{
    private readonly CommandProcessor.IEventAggregator _eventAggregator;
    private readonly ISimulationTimer _simulationTimer;

    public StartRuntimeModeService(CommandProcessor.IEventAggregator eventAggregator, ISimulationTimer simulationTimer)
    {
        _eventAggregator = eventAggregator;
        _simulationTimer = simulationTimer;
    }

    internal void Start()
    {
        _simulationTimer?.Start();
        
        _eventAggregator.Publish(new SimulationModeChangedEvent(SimulationMode.Runtime));
    }
}
