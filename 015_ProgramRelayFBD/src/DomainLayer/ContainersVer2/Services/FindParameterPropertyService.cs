/*
 * Finds a parameter's property section in three lookups. The parameter id gives a descriptor
 * section. That section's name gives the first NODE in the node catalog whose DESCRIPTOR property
 * matches. That node's PROPERTY value gives the property section with the same opening attribute.
 * The method returns null at the first step that finds nothing.
 */
using System;
using System.Linq;
using Jalmenex.DeviceContainersVer2;
using Jalmenex.DeviceContainersVer2.Entities;
using Jalmenex.DeviceContainersVer2.ExtensionMethods;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Services
{
    public sealed class FindParameterPropertyService : IFindParameterPropertyService
    {
        private readonly IFindParameterDescriptorService _findParameterDescriptorService;
        private readonly IFindPropertySectionService _findPropertySectionService;

        public FindParameterPropertyService(
            IFindParameterDescriptorService findParameterDescriptorService,
            IFindPropertySectionService findPropertySectionService)
        {
            _findPropertySectionService = findPropertySectionService;
            _findParameterDescriptorService = findParameterDescriptorService;
        }

        public PropertySection FindPropertyByParameterId(
            int parameterUniqueId,
            ContainerDescriptor containerDescriptor)
        {
            // Negative ids throw; zero is accepted.
            if (parameterUniqueId < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(parameterUniqueId));
            }

            // The id is matched as text against the container's descriptor sections and their
            // children.
            DescriptorSection descriptorSection = _findParameterDescriptorService.FindByParameterId(
                parameterUniqueId.ToString(),
                containerDescriptor.GetDescriptorsSections().GetItemWithChildren());

            if (descriptorSection == null)
            {
                return null;
            }

            // The comparison uses the invariant culture and is case-sensitive. If several nodes
            // name the same descriptor, only the first is used.
            DescriptionItem nodeItem = (from item in containerDescriptor.GetNodeCatalogs().GetItemWithChildren().GetNodes("NODE")
                                        where string.Equals(item.GetPropertyValue("DESCRIPTOR"), descriptorSection.Name, StringComparison.InvariantCulture)
                                        select item).FirstOrDefault();

            if (nodeItem == null)
            {
                return null;
            }

            return _findPropertySectionService.FindByOpeningAttribute(
                nodeItem.GetPropertyValue("PROPERTY"),
                containerDescriptor.GetPropertiesSections().GetItemWithChildren());
        }
    }
}
