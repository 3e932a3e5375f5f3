/*
 * Loads an extension module's model info by its unique identifier.
 */
using Jalmenex.ExternalInterfaces.Interfaces;

namespace ProgramRelayFBD.DomainLayer;

public interface IExtensionModuleRepository
{
    IDeviceModuleModelInfo LoadByUniqueId(Guid extensionModuleUId);
}
