using System.Collections.Generic;

namespace Jalmenex.STLanguage.Domain.Simulation
{
    /// <summary>
    /// The values of the function block instance variables during a simulation.
    /// </summary>
    public interface ISimulationVariableRepository
    {
        IEnumerable<SimulationVariable> LoadAll();
        void Store(SimulationVariable variable);
        SimulationVariable LoadByIdentificator(FbVariableIdentificator variableIdentificator);
    }
}
