/*
 * Locates the property section linked to a parameter in a container descriptor. A parameter id
 * leads to its descriptor section. That section's name leads to a NODE in the node catalogs whose
 * DESCRIPTOR value matches it. That node's PROPERTY value is then looked up among the property
 * sections by opening attribute. A missing descriptor section or node yields null.
 */
using System;
using System.Linq;
using Jalmenex.DeviceContainersVer2;
using Jalmenex.DeviceContainersVer2.Entities;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Services;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2
{
	public sealed class FindParameterPropertyService : IFindParameterPropertyService
	{
		private readonly IFindPropertySectionService _findPropertySectionService;

		public FindParameterPropertyService(IFindPropertySectionService findPropertySectionService)
		{
			_findPropertySectionService = findPropertySectionService;
		}

		public PropertySection FindByDescriptorSection(DescriptorSection descriptorSection, ContainerDescriptor containerDescriptor)
		{
			if (descriptorSection == null) throw new ArgumentNullException("descriptorSection");
			// The comparison uses the invariant culture and is case-sensitive; the first matching
			// NODE is used.
			var nodeDescriptor = containerDescriptor.GetNodeCatalogs().GetItemWithChildren().GetNodes("NODE").FirstOrDefault(item => string.Equals(item.GetPropertyValue("DESCRIPTOR"), descriptorSection.Name, StringComparison.InvariantCulture));
			if (nodeDescriptor == null) return null;
			var propertyName = nodeDescriptor.GetPropertyValue("PROPERTY");
			return _findPropertySectionService.FindByOpeningAttribute(propertyName, containerDescriptor.GetPropertiesSections().GetItemWithChildren());
		}

		/// <summary>
		/// The id is matched as its string form against the descriptor sections; a missing
		/// descriptor yields null.
		/// </summary>
		public PropertySection FindPropertyByParameterId(int parameterUniqueId, ContainerDescriptor containerDescriptor)
		{
			// Negative ids are rejected before any lookup.
			if (parameterUniqueId < 0) throw new ArgumentOutOfRangeException(nameof(parameterUniqueId));
			var descriptorSection = new FindDescriptorSectionService().FindByParameterId(parameterUniqueId.ToString(),
				containerDescriptor.GetDescriptorsSections().GetItemWithChildren());
			return descriptorSection == null ? null : FindByDescriptorSection(descriptorSection, containerDescriptor);
		}

		public DescriptionItem FindBy(bool isInput, string typeName, int typeSize, System.Collections.Generic.IEnumerable<DescriptionItem> propertyNodes)
		{
			// The three fixed flags go to FindPropertyNode as they stand; only isInput, typeName
			// and typeSize vary with the caller.
			return propertyNodes.FindPropertyNode(true, isInput, true, false, typeName, typeSize);
		}
	}
}
