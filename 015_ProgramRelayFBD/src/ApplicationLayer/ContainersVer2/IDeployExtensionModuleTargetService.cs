/*
 * Deploys targets for a collection of device extension modules in one call.
 */
using System.Collections.Generic;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2
{
    public interface IDeployExtensionModuleTargetService
    {
        void DeployByDeviceExtensionModels(IEnumerable<DeviceExtensionModel> extensionModules);
    }
}
