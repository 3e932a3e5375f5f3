using System;

namespace Jalmenex.ProgrammableRelay.ContainersVer2
{
    /// <summary>
    /// A parameter of a container, by its id in the container.
    /// </summary>
    [Serializable]
    public class DeviceInformationParameter
    {
        public int Uid { get; set; }
    }
}
