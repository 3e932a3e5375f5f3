/*
 * A domain event that carries the extension module model being removed; the model reference is
 * stored as passed, without a null check.
 */
using DomainTemplates;
using Jalmenex.ExternalInterfaces.Interfaces;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Events
{
    /// <summary>
    /// произошло удаление расширения
    /// </summary>
    public sealed class DeviceExtensionModelRemovingEvent : DomainEvent
    {
        public DeviceExtensionModelRemovingEvent(IDeviceModuleModelInfo model)
        {
            DeviceExtensionModuleModel = model;
        }

        public IDeviceModuleModelInfo DeviceExtensionModuleModel { get; }
    }
}
