using System;
using System.Collections.Generic;

namespace Jalmenex.ProgrammableRelay.ContainersVer2
{
    /// <summary>
    /// Parameters of the containers that the information about a connected device shows besides its
    /// name, version and factory number.
    /// </summary>
    [Serializable]
    public class DeviceInformationOptionalParameters
    {
        public List<DeviceInformationOptionalContainer> Containers { get; set; } = new List<DeviceInformationOptionalContainer>();
    }
}
