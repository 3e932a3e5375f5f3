/*
 * Looks up the online base path strings for a component type.
 */
using System.Collections.Generic;
using Jalmenex.General;

namespace ProgramRelayFBD.ApplicationLayer.OnlineResources;

public interface IOnlineBasePathsProvider
{
    IEnumerable<string> GetOnlineBasePaths(ComponentTypesEnum componentType);
}
