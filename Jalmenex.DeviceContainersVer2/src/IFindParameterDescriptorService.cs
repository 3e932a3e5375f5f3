using System.Collections.Generic;
using Jalmenex.DeviceContainersVer2.Entities;

namespace Jalmenex.DeviceContainersVer2
{
    /// <summary>
    /// Finds the descriptor of a container parameter by its unique id.
    /// </summary>
    public interface IFindParameterDescriptorService
    {
        /// <param name="parameterId">Unique id, M0x0d, of the parameter.</param>
        /// <param name="items">Sections searched, nested ones included.</param>
        /// <param name="propertyNode">PROPERTY section that the found descriptor is given, or null.</param>
        /// <returns>The descriptor, or null when no DESCRIPTOR has the id.</returns>
        DescriptorSection FindByParameterId(string parameterId, IEnumerable<DescriptionItem> items, DescriptionItem propertyNode = null);
    }
}
