using System;
using System.Collections.Generic;

namespace Jalmenex.ProgrammableRelay.ContainersVer2
{
    /// <summary>
    /// A container, by the id of its description in the family, and those of its parameters that
    /// the information about the device shows.
    /// </summary>
    [Serializable]
    public class DeviceInformationOptionalContainer
    {
        public int Id { get; set; }

        public List<DeviceInformationParameter> DeviceInformationParameters { get; set; } = new List<DeviceInformationParameter>();
    }
}
