/*
 * Keeps standard function blocks in memory, keyed by name regardless of case.
 */
using System;
using System.Collections.Generic;
using ProgramRelayFBD.DomainLayer.ST;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ST;

internal class SystemFunctionBlockRepository : ISystemFunctionBlockRepository
{
    /// <summary>
    /// InvariantCultureIgnoreCase makes "sys.rs" and "SYS.RS" the same key, so storing either
    /// replaces the other.
    /// </summary>
    private readonly Dictionary<string, StandardFunctionBlock> _functionBlocks =
        new(StringComparer.InvariantCultureIgnoreCase);

    public IEnumerable<StandardFunctionBlock> LoadAll()
    {
        // This is the dictionary's live Values view; a Store or Clear during enumeration makes the
        // enumeration throw.
        return _functionBlocks.Values;
    }

    public StandardFunctionBlock LoadByName(string name)
    {
        return _functionBlocks.TryGetValue(name, out var block) ? block : null;
    }

    public void Store(StandardFunctionBlock functionBlock)
    {
        _functionBlocks[functionBlock.Name] = functionBlock;
    }

    public void Clear()
    {
        _functionBlocks.Clear();
    }
}
