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
            case ComponentTypesEnum.Macros:
            case ComponentTypesEnum.Macroes:
                return new[] { Brand.Current.GetOnlineMacroesAddress() };
            case ComponentTypesEnum.NetDevice:
            case ComponentTypesEnum.NetDevices:
            case ComponentTypesEnum.FbdDevice:
                return new[] { Brand.Current.GetOnlineNetDevicesAddress() };
            case ComponentTypesEnum.Function:
            case ComponentTypesEnum.StFunction:
            case ComponentTypesEnum.StFunctions:
                return new[] { Brand.Current.GetOnlineStFunctionsAddress() };
            case ComponentTypesEnum.FunctionBlock:
            case ComponentTypesEnum.StFb:
            case ComponentTypesEnum.StFunctionBlocks:
                return new[] { Brand.Current.GetOnlineStFunctionBlocksAddress() };
            default:
                return Enumerable.Empty<string>();
        }
    }
}
