/*
 * States a simulation can report: still in progress, or completed.
 */
namespace Jalmenex.STLanguage.Simulation.Application
{
    public enum SimulationResult
    {
        InProgress,
        Completed
    }
}
