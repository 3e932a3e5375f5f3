/*
 * Domain event that only carries one extension module model, set once in the constructor and
 * exposed read-only.
 */
using Jalmenex.General;
using Jalmenex.ExternalInterfaces.Interfaces;
using DomainTemplates;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2
{
  public sealed class DeviceExtensionModelRemovingEvent : DomainEvent
  {
    public IDeviceModuleModelInfo DeviceExtensionModuleModel { get; }

    public DeviceExtensionModelRemovingEvent(IDeviceModuleModelInfo model)
    {
      DeviceExtensionModuleModel = model;
    }
  }
}
