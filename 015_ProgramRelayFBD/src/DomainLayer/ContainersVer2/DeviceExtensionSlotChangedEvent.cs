/*
 * Domain event carrying the extension module model it was given, held in a private field and
 * exposed read-only through DeviceExtensionModel.
 */
using Jalmenex.General;
using Jalmenex.ExternalInterfaces.Interfaces;
using DomainTemplates;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2
{
  public sealed class DeviceExtensionSlotChangedEvent : DomainEvent
  {
    private readonly IDeviceModuleModelInfo _model;

    public DeviceExtensionSlotChangedEvent(IDeviceModuleModelInfo model)
    {
      _model = model;
    }

    public IDeviceModuleModelInfo DeviceExtensionModel => _model;
  }
}
