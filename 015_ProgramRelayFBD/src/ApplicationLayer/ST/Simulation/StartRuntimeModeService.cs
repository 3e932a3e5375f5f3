/*
 * Starts the supplied simulation timer; the service keeps no state of its own.
 */
using ProgramRelayFBD.ApplicationLayer.Simulation;

namespace ProgramRelayFBD.ApplicationLayer.ST.Simulation
{
    public class StartRuntimeModeService
    {
        public void Start(ISimulationTimer simulationTimer)
        {
            simulationTimer.Start();
        }
    }
}
