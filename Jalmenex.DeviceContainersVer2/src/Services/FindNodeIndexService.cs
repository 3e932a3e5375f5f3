using System;
using System.Collections.Generic;

namespace Jalmenex.DeviceContainersVer2.Services
{
    /// <summary>
    /// A node refers to a descriptor by the descriptor's name in its DESCRIPTOR property; the name
    /// is compared ignoring case.
    /// </summary>
    public sealed class FindNodeIndexService : IFindNodeIndexService
    {
        public int? FindByDescriptor(DescriptionItem descriptor, IEnumerable<DescriptionItem> valueNodes)
        {
            if (descriptor == null)
            {
                throw new ArgumentNullException(nameof(descriptor));
            }

            var index = 0;
            foreach (var node in valueNodes)
            {
                if (string.Equals(node.GetPropertyValue("DESCRIPTOR"), descriptor.OpeningAttributes, StringComparison.InvariantCultureIgnoreCase))
                {
                    return index;
                }

                index++;
            }

            return null;
        }
    }
}
