/*
 * Moves the simulation into step-by-step mode by stopping the timer, if one was supplied, and then
 * publishing a mode-changed event.
 */
using CommandProcessor;
using ProgramRelayFbd.Messages.Events.Simulator;
using System;

namespace ProgramRelayFBD.ApplicationLayer.Simulation
{
    public sealed class SwitchToStepByStepMode
    {
	    private readonly IEventAggregator _eventAggregator;
        private readonly ISimulationTimer _simulationTimer;

        public SwitchToStepByStepMode(IEventAggregator eventAggregator, ISimulationTimer simulationTimer)
        {
	        _eventAggregator = eventAggregator ?? throw new ArgumentNullException(nameof(eventAggregator));
            // Unlike the event aggregator, the timer may be null; Switch then only publishes the
            // event.
            _simulationTimer = simulationTimer;
        }

        public void Switch()
        {
            _simulationTimer?.Stop();
            _eventAggregator.Publish(new SimulationModeChangedEvent(SimulationMode.StepByStep));
        }
    }
}
