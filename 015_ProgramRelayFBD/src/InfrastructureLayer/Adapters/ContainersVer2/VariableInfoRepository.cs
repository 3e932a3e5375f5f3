/*
 * Adapts the domain-layer variable info repository to the ContainersVer2 interface and holds no
 * state of its own. Subtype queries filter GetAll with OfType, and unique-id lookups are passed
 * straight through. A lookup by location resolves each variable info to its real variable in the
 * given program and compares the resulting locations. Every query reads the inner repository
 * again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Master;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.Helper;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2;

public sealed class VariableInfoRepository:IVariableInfoRepository
{
    private readonly ProgramRelayFBD.DomainLayer.IVariableInfoRepository _variableInfoRepo;

    public VariableInfoRepository(ProgramRelayFBD.DomainLayer.IVariableInfoRepository variableInfoRepo)
    {
        _variableInfoRepo=variableInfoRepo;
    }

    public IEnumerable<BaseAdditionalVariable> GetAdditionalVariables()
    {
        return _variableInfoRepo
            .GetAll()
            .OfType<BaseAdditionalVariable>();
    }

    public IEnumerable<RemoteNetworkVariableInfo> GetRemoteNetworkVariables()
    {
        return _variableInfoRepo
            .GetAll()
            .OfType<RemoteNetworkVariableInfo>();
    }
        
    public BaseVariableInfo GetByUniqueId(Guid uniqueId)
    {
        return _variableInfoRepo.GetByUniqueId(uniqueId);
    }

    public BaseVariableInfo GetByRealVariableLocation(VariableLocation location, ProgramCode program)
    {
        // The guard matters because CreateVariableLocation returns null for infos without a real
        // variable, and Equals(null, null) is true. A null location would otherwise match the
        // first such info.
        if(location==null)
            throw new ArgumentNullException(nameof(location));

        // Linear scan that resolves every item against the program; it returns the first equal
        // location or null.
        return _variableInfoRepo
            .GetAll()
            .FirstOrDefault(item=>Equals(location,CreateVariableLocation(item,program)));

    }

    public IEnumerable<BaseVariableInfo> GetAll()
    {
        return _variableInfoRepo.GetAll();
    }
        
    /// <summary>
    /// Returns null when the variable info has no real variable in the given program.
    /// </summary>
    private static VariableLocation CreateVariableLocation(BaseVariableInfo variableInfo,ProgramCode program)
    {
        var variable = variableInfo.GetRealVariable(program);
        if(variable != null)
            return VariableLocation.FromVariable(variable);
        return null;
    }
}
