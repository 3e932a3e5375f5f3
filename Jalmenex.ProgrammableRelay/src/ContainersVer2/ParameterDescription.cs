using System;

namespace Jalmenex.ProgrammableRelay.ContainersVer2
{
    /// <summary>
    /// A parameter of a container that the description of the device names: the container and the
    /// id of the parameter in it. Empty when the description names none.
    /// </summary>
    [Serializable]
    public class ParameterDescription
    {
        public string ContainerName { get; set; }

        public int ParameterUId { get; set; }

        public bool IsEmpty() => string.IsNullOrEmpty(ContainerName);
    }
}
