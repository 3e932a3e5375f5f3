using System;
using System.Collections.Generic;
using ProgramRelayFBD.DomainLayer.ST;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ST;

/// <summary>
/// Holds the simulation parameters of each calculation element by its id; an element that has none
/// yet gets its default parameters when they are first asked for.
/// </summary>
public class SimulationParametersRepository : ISimulationParametersRepository
{
    private readonly Dictionary<Guid, SimulationParameters> _parameters = new Dictionary<Guid, SimulationParameters>();

    public void Store(SimulationParameters parameters)
    {
        _parameters[parameters.UniqueId] = parameters;
    }

    public SimulationParameters LoadByCodeElementId(Guid uniqueId)
    {
        if (!_parameters.TryGetValue(uniqueId, out var parameters))
        {
            parameters = new SimulationParameters(uniqueId);
            _parameters.Add(uniqueId, parameters);
        }

        return parameters;
    }

    public void RemoveCodeElementId(Guid uniqueId)
    {
        _parameters.Remove(uniqueId);
    }
}
