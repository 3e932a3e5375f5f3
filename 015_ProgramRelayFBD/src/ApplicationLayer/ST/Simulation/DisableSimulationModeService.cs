/*
 * Turns simulation off for one code element: it loads that element's simulation parameters, and
 * only if they are enabled does it stop the given timer and clear the enabled flag, so already
 * disabled parameters are left untouched.
 */
using System;
using ProgramRelayFBD.ApplicationLayer.Simulation;
using ProgramRelayFBD.DomainLayer.ST;

namespace ProgramRelayFBD.ApplicationLayer.ST.Simulation;

public class DisableSimulationModeService
{
    readonly ISimulationParametersRepository _simulationParametersRepository;

    public DisableSimulationModeService(ISimulationParametersRepository simulationParametersRepository)
    {
        _simulationParametersRepository = simulationParametersRepository;
    }

    internal void Disable(Guid codeElementId, ISimulationTimer simulationTimer)
    {
        SimulationParameters simulationParameters = _simulationParametersRepository.LoadByCodeElementId(codeElementId);
        if (!simulationParameters.IsEnabled)
        {
            return;
        }
        
        simulationTimer.Stop();
        simulationParameters.IsEnabled = false;
    }
}
