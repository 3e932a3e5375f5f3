/*
 * Keeps simulation variables in memory in a dictionary keyed by their FbVariableIdentificator. It
 * starts either empty or from a given set of variables, and supports listing, storing and lookup
 * by identificator.
 */
using Jalmenex.STLanguage.Domain.Simulation;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Jalmenex.STLanguage.Infrastructure.Adapters.Simulation
{
    public class SimulationVariablesRepository : ISimulationVariableRepository
    {
        private readonly Dictionary<FbVariableIdentificator, SimulationVariable> _variables;

        public SimulationVariablesRepository()
        {
            _variables = new();
        }

        public SimulationVariablesRepository(IEnumerable<SimulationVariable> simulationVariables)
        {
            // ToDictionary throws if two variables share an identificator.
            _variables = simulationVariables.Select(item => (item.Identificator, item))
                .ToDictionary(item => item.Identificator, item => item.item);
        }

        public IEnumerable<SimulationVariable> LoadAll()
        {
            // Returns the dictionary's live Values view, so later Store calls show up in it.
            return _variables.Values;
        }

        public void Store(SimulationVariable variable)
        {
            // Storing an existing identificator replaces the earlier variable.
            _variables[variable.Identificator] = variable;
        }

        public SimulationVariable LoadByIdentificator(FbVariableIdentificator variableIdentificator)
        {
            // An unknown identificator throws InvalidOperationException instead of returning null.
            if (!_variables.TryGetValue(variableIdentificator, out SimulationVariable? simulationVariable))
                throw new InvalidOperationException();

            return simulationVariable;
        }
    }
}
