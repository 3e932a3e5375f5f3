/*
 * Keeps an in-memory map from a parameter Guid to an integer string index.
 * LoadByVariableInfoUniqueId returns null for a Guid that was never stored.
 */
using System;
using System.Collections.Generic;
using ProgramRelayFBD.DomainLayer.ContainersVer2;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2;

public sealed class StringIndexRepository : IStringIndexRepository
{
    private readonly Dictionary<Guid, int> _stringIndexes;

    public StringIndexRepository()
    {
        _stringIndexes = new Dictionary<Guid, int>();
    }

    public void Store(Guid parameterGuid, int stringIndex)
    {
        // Dictionary.Add throws ArgumentException on a duplicate Guid, so each Guid can be stored
        // only once.
        _stringIndexes.Add(parameterGuid, stringIndex);
    }

    public int? LoadByVariableInfoUniqueId(Guid parameterGuid)
    {
        if(_stringIndexes.TryGetValue(parameterGuid, out var value))
            return value;
        return null;
    }
}
