/*
 * Searches the items and their nested sections for the first DESCRIPTOR whose unique-id property
 * equals the id exactly. It wraps that descriptor together with the optional PROPERTY node.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalmenex.DeviceContainersVer2.Entities;

namespace Jalmenex.DeviceContainersVer2
{
    /// <summary>
    /// Finds a DESCRIPTOR by the unique id in its M0x0d property; the id is compared exactly.
    /// </summary>
    public sealed class FindDescriptorSectionService : IFindParameterDescriptorService
    {
        public DescriptorSection FindByParameterId(string parameterId, IEnumerable<DescriptionItem> items, DescriptionItem propertyNode = null)
        {
            if (parameterId == null)
            {
                throw new ArgumentNullException(nameof(parameterId));
            }

            // Only the first match in the order GetItemWithChildren yields counts, so repeated ids
            // resolve to the earliest; no match gives null rather than an exception.
            var descriptor = items
                .GetItemWithChildren()
                .GetNodes("DESCRIPTOR")
                .FirstOrDefault(item => string.Equals(item.GetPropertyValue(DescriptorSection.UniqueIdProperty), parameterId, StringComparison.Ordinal));

            return descriptor == null ? null : new DescriptorSection(descriptor, propertyNode);
        }
    }
}
