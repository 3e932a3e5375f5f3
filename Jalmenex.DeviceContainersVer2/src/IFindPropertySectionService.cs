using System.Collections.Generic;
using Jalmenex.DeviceContainersVer2.Entities;

namespace Jalmenex.DeviceContainersVer2
{
    /// <summary>
    /// Finds a PROPERTY section by its name.
    /// </summary>
    public interface IFindPropertySectionService
    {
        /// <returns>The section, or null when none has the name.</returns>
        PropertySection FindByOpeningAttribute(string openingAttribute, IEnumerable<DescriptionItem> items);
    }
}
