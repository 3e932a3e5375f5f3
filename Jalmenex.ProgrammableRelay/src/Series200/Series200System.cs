using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Jalmenex.ProgrammableRelay.Series200
{
    /// <summary>
    /// Family of the series 200 devices: slots for interface modules and extension modules on the
    /// bus.
    /// </summary>
    [Serializable]
    public class Series200System : DeviceFamily
    {
        [XmlArrayItem(typeof(LoraInterfaceDescription))]
        [XmlArrayItem(typeof(Rs485InterfaceDescription))]
        public List<BaseInterfaceDescription> DeviceInterfaces { get; set; } = new List<BaseInterfaceDescription>();

        public List<DeviceModuleDescription> DeviceModules { get; set; } = new List<DeviceModuleDescription>();
    }
}
