/*
 * Keeps system functions in memory by name. Names match regardless of case, and storing a name
 * again replaces the earlier entry.
 */
using System;
using System.Collections.Generic;
using ProgramRelayFBD.DomainLayer.ST;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ST;

internal class SystemFunctionRepository : ISystemFuntionRepository
{
    private readonly Dictionary<string, SystemFunction> _functions = new(StringComparer.InvariantCultureIgnoreCase);

    public void Store(SystemFunction function)
    {
        _functions[function.Name] = function;
    }

    public SystemFunction LoadByName(string name)
    {
        // Returns null instead of throwing when no function has that name.
        return _functions.TryGetValue(name, out var function) ? function : null;
    }
}
