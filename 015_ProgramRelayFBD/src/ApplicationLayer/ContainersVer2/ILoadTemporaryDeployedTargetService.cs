/*
 * Loads link description items from a temporarily deployed target.
 */
using System.Collections.Generic;
using Jalmenex.DeviceContainersVer2;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2
{
    public interface ILoadTemporaryDeployedTargetService
    {
        IEnumerable<DescriptionItem> LoadLinkDescriptionItems();
    }
}
