using System.Collections.Generic;

namespace Jalmenex.DeviceContainersVer2.Services
{
    /// <summary>
    /// Finds the position of a descriptor's node among the value nodes of a container.
    /// </summary>
    public interface IFindNodeIndexService
    {
        /// <returns>The position, or null when no node refers to the descriptor.</returns>
        int? FindByDescriptor(DescriptionItem descriptor, IEnumerable<DescriptionItem> valueNodes);
    }
}
