/*
 * Wraps the first PROPERTY node among the items whose opening attributes equal the given name, or
 * returns null when none does.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalmenex.DeviceContainersVer2.Entities;

namespace Jalmenex.DeviceContainersVer2
{
    /// <summary>
    /// Finds a PROPERTY section by its name, compared exactly.
    /// </summary>
    public sealed class FindPropertySectionService : IFindPropertySectionService
    {
        public PropertySection FindByOpeningAttribute(string openingAttribute, IEnumerable<DescriptionItem> items)
        {
            // The comparison is ordinal, so names that differ only in case do not match.
            var property = items
                .GetNodes("PROPERTY")
                .FirstOrDefault(item => string.Equals(item.OpeningAttributes, openingAttribute, StringComparison.Ordinal));

            return property == null ? null : new PropertySection(property);
        }
    }
}
