using System;

namespace Jalmenex.ProgrammableRelay.Series200
{
    /// <summary>
    /// An extension module that the devices of the family take.
    /// </summary>
    [Serializable]
    public class DeviceModuleDescription
    {
        public string HardwareDev { get; set; }
    }
}
