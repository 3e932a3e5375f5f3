/*
 * Keeps an in-memory index from variable locations to the nodes that describe those variables,
 * filled through AddNode and queried in several ways. Lookups by variable info first resolve the
 * info to its real variable in the program given to the constructor and wrap it as a
 * VariableLocation. They therefore find only nodes added under that same location. Lookups that
 * take a location directly accept only input and output storage.
 */
using System;
using System.Collections.Generic;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Master;
using ProgramRelayFBD.Helper;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Master;

internal sealed class MasterContainerNodeRepository : IMasterContainerNodeRepository
{
    private readonly Dictionary<VariableLocation, NodeThatDescribeVariable> _variableNodes;
    private readonly ProgramCode _program;

    public MasterContainerNodeRepository(ProgramCode program)
    {
        _variableNodes = new Dictionary<VariableLocation, NodeThatDescribeVariable>();
        _program = program;
    }

    public void AddNode(NodeThatDescribeVariable node, VariableLocation variableLocation)
    {
        // Dictionary.Add throws ArgumentException if a node is already registered for the same
        // location.
        _variableNodes.Add(variableLocation, node);
    }

    public NodeThatDescribeVariable? GetByRemoteVariable(RemoteNetworkVariableInfo variableInfo)
    {
        var wrappedVariable =
            VariableLocation.FromVariable(variableInfo.GetRealVariable(_program));

        return _variableNodes.TryGetValue(wrappedVariable, out var node) ? node : null;
    }

    public NodeThatDescribeVariable? GetByBindingVariable(BaseVariableInfo variableInfo)
    {
        var wrappedVariable = 
            VariableLocation.FromVariable(variableInfo.GetRealVariable(_program) ?? throw new InvalidOperationException());

        return _variableNodes.TryGetValue(wrappedVariable, out var node) ? node : null;
    }

    public NodeThatDescribeVariable? GetByVariableLocation(VariableLocation variableLocation)
    {
        ValidateVariableLocation(variableLocation);

        return _variableNodes.TryGetValue(variableLocation, out var node) ? node : null;
    }

    public bool ContainsByVariableLocation(VariableLocation variableLocation)
    {
        ValidateVariableLocation(variableLocation);

        return _variableNodes.ContainsKey(variableLocation);
    }

    public IEnumerable<NodeThatDescribeVariable> GetAll()
    {
        // Returns the dictionary's live Values view, not a copy. Later AddNode calls show up in
        // it, and adding while a caller enumerates it makes the enumeration throw.
        return _variableNodes.Values;
    }

    /// <summary>
    /// Any storage other than Input or Output fails with ArgumentException before the dictionary is
    /// consulted.
    /// </summary>
    private static void ValidateVariableLocation(VariableLocation variableLocation)
    {
        switch (variableLocation.Storage)
        {
            case StorageType.Input:
            case StorageType.Output:
                break;
            default:
                throw new ArgumentException(nameof(variableLocation));
        }
    }
}
