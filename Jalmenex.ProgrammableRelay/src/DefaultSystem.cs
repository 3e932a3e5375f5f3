using System;
using System.Collections.Generic;
using Jalmenex.ProgrammableRelay.Series200;

namespace Jalmenex.ProgrammableRelay
{
    /// <summary>
    /// Family of the devices whose program and settings the program writes itself.
    /// </summary>
    [Serializable]
    public class DefaultSystem : DeviceFamily
    {
        public List<Rs485InterfaceDescription> DeviceInterfaces { get; set; } = new List<Rs485InterfaceDescription>();
    }
}
