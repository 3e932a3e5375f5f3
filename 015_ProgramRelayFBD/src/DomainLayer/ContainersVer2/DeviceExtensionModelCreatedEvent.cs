/*
 * Domain event announcing that an extension module model was created. It carries the model and the
 * module description it came from, both read-only and set in the constructor.
 */
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.General;
using Jalmenex.ProgrammableRelay;
using DomainTemplates;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2
{
    public class DeviceExtensionModelCreatedEvent : DomainEvent
    {
        private readonly IDeviceModuleModelInfo _modelInfo;
        private readonly DeviceDescription _moduleDescription;

        public IDeviceModuleModelInfo DeviceExtensionModuleModel
        {
            get { return _modelInfo; }
        }

        public DeviceDescription ExtensionModuleDescription
        {
            get { return _moduleDescription; }
        }

        public DeviceExtensionModelCreatedEvent(IDeviceModuleModelInfo model, DeviceDescription moduleDescription)
        {
            _modelInfo = model;
            _moduleDescription = moduleDescription;
        }
    }
}
