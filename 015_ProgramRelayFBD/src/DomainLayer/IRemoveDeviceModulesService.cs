/*
 * Removes the given device module models from the document.
 */
using Jalmenex.ExternalInterfaces.Interfaces;

namespace ProgramRelayFBD.DomainLayer;

public interface IRemoveDeviceModulesService
{
    void RemoveDeviceModulesFromDocument(IEnumerable<IDeviceModuleModelInfo> deviceModules);
}
