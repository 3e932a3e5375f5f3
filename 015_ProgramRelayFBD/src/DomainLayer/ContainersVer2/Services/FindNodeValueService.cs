/*
 * Returns the VALUE property of the node at a given position among the catalogue nodes that hold a
 * value, the sequence FindNodeIndexService.FindByDescriptor counts in. An out-of-range index
 * yields null instead of throwing.
 */
namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Services
{
    using System.Linq;
    using Model;
    using Jalmenex.DeviceContainersVer2;

    public class FindNodeValueService : IFindNodeValueService
    {
        public string FindByNodeIndex(int index, ContainerDescriptor containerDescriptor)
        {
            return containerDescriptor.GetNodeCatalogs()
                .GetItemWithChildren()
                .WhereNodeContainsValue()
                .ElementAtOrDefault(index)
                ?.GetPropertyValue("VALUE");
        }
    }
}
