/*
 * Pauses simulation for one code element by stopping its timer when the element's parameters are
 * enabled. Unlike disabling, the enabled flag stays set, so stepping and reset still treat the
 * simulation as on.
 */
using System;
using ProgramRelayFBD.ApplicationLayer.Simulation;
using ProgramRelayFBD.DomainLayer.ST;

namespace ProgramRelayFBD.ApplicationLayer.ST.Simulation
{
    public class PauseSimulationService
    {
        readonly ISimulationParametersRepository _simulationParametersRepository;

        public PauseSimulationService(ISimulationParametersRepository simulationParametersRepository)
        {
            _simulationParametersRepository = simulationParametersRepository;
        }

        public void Pause(Guid codeElementId, ISimulationTimer simulationTimer)
        {
            SimulationParameters simulationParameters = _simulationParametersRepository.LoadByCodeElementId(codeElementId);
            if (simulationParameters.IsEnabled)
            {
                simulationTimer.Stop();
            }
        }
    }
}
