using System.Collections.Generic;
using System.Linq;
using Jalmenex.ExternalInterfaces;
using Jalmenex.General;
using ProgramRelayFBD.ApplicationLayer.OnlineResources;

namespace ProgramRelayFBD.InfrastructureLayer.Details.OnlineResources;

/// <summary>
/// The address of the online base's folder of each kind of component; a kind that the online base
/// does not hold has none.
/// </summary>
internal sealed class OnlineBasePathsProvider : IOnlineBasePathsProvider
{
    public IEnumerable<string> GetOnlineBasePaths(ComponentTypesEnum componentType)
    {
        switch (componentType)
        {
            case ComponentTypesEnum.Macro:
                return new[] { Brand.Current.GetOnlineMacroesAddress() };
            case ComponentTypesEnum.NetDevice:
                return new[] { Brand.Current.GetOnlineNetDevicesAddress() };
            case ComponentTypesEnum.Function:
                return new[] { Brand.Current.GetOnlineStFunctionsAddress() };
            case ComponentTypesEnum.FunctionBlock:
                return new[] { Brand.Current.GetOnlineStFunctionBlocksAddress() };
            default:
                return Enumerable.Empty<string>();
        }
    }
}
