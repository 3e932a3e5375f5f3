using System.Collections.Generic;
using Jalmenex.DeviceContainersVer2.ValueObjects;

namespace Jalmenex.DeviceContainersVer2
{
    /// <summary>
    /// Values that differ from a container's template, by container name.
    /// </summary>
    public interface IContainerModel
    {
        string ContainerName { get; }

        IEnumerable<DescriptionNodeValue> GetValues();
    }
}
