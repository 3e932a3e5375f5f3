using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using Jalmenex.DeviceContainersVer2.ValueObjects;

namespace Jalmenex.DeviceContainersVer2.Entities
{
    /// <summary>
    /// Builds the catalogs of a container's parameters from its NODE_KAT, PROPERTY and DESCRIPTOR
    /// sections, with the values of one instance of the container.
    /// </summary>
    public sealed class ParametersCatalogFactory
    {
        private readonly List<DescriptionItem> _properties;
        private readonly List<DescriptionItem> _descriptors;
        private readonly int _instanceNumber;

        /// <param name="properties">PROPERTY sections of the container.</param>
        /// <param name="descriptors">DESCRIPTOR sections of the container.</param>
        /// <param name="findParameterDescriptorService">Finds the descriptors that the changes refer to.</param>
        /// <param name="instanceNumber">Number of the container instance; 0 for the first one.</param>
        /// <param name="containerChanges">Values of the instance that differ from the template, or null.</param>
        public ParametersCatalogFactory(
            IEnumerable<DescriptionItem> properties,
            IEnumerable<DescriptionItem> descriptors,
            IFindParameterDescriptorService findParameterDescriptorService,
            int instanceNumber,
            IContainerModel containerChanges)
        {
            _properties = properties.GetItemWithChildren().GetNodes("PROPERTY").ToList();
            // The descriptors are copied, so the changes of the instance stay out of the template.
            _descriptors = descriptors.Select(item => item.Clone()).ToList();
            _instanceNumber = instanceNumber;

            foreach (var change in containerChanges?.GetValues() ?? Enumerable.Empty<DescriptionNodeValue>())
            {
                var section = findParameterDescriptorService.FindByParameterId(change.ParameterId.ToString(CultureInfo.InvariantCulture), _descriptors)
                              ?? throw new InvalidOperationException(change.ToString());
                section.DescriptorNode.SetPropertyValue(change.PropertyName, change.Value);
            }
        }

        /// <param name="nodeCatalogs">NODE_KAT sections of the container.</param>
        /// <param name="nameConverter">Turns the names of the descriptors into the names shown.</param>
        /// <param name="autoParamSettings">Register offset between the instances of the container.</param>
        /// <param name="nodeFilter">Nodes to take, or null for all of them.</param>
        public IEnumerable<ParametersCatalog> CreateCatalogWithParameters(
            IEnumerable<DescriptionItem> nodeCatalogs,
            TypeConverter nameConverter,
            AutoParamSettings autoParamSettings,
            Predicate<DescriptionItem> nodeFilter)
        {
            if (nameConverter == null)
            {
                throw new ArgumentNullException(nameof(nameConverter));
            }

            var registerShift = (autoParamSettings?.ExpOffset ?? 0) * _instanceNumber;
            return nodeCatalogs
                .GetNodes("NODE_KAT")
                .Select(item => CreateCatalog(item, nameConverter, registerShift, nodeFilter))
                .ToList();
        }

        private ParametersCatalog CreateCatalog(DescriptionItem nodeCatalog, TypeConverter nameConverter, int registerShift, Predicate<DescriptionItem> nodeFilter)
        {
            var parameters = nodeCatalog.Children
                .GetNodes("NODE")
                .Where(item => nodeFilter == null || nodeFilter(item))
                .Select(item => CreateParameter(item, nameConverter, registerShift));
            var nestedCatalogs = nodeCatalog.Children
                .GetNodes("NODE_KAT")
                .Select(item => CreateCatalog(item, nameConverter, registerShift, nodeFilter));

            return new ParametersCatalog(parameters, nestedCatalogs);
        }

        private Parameter CreateParameter(DescriptionItem node, TypeConverter nameConverter, int registerShift)
        {
            var propertyName = node.GetPropertyValue("PROPERTY");
            var property = _properties.FirstOrDefault(item => string.Equals(item.OpeningAttributes, propertyName, StringComparison.Ordinal))
                           ?? throw new InvalidOperationException(propertyName);
            var descriptor = FindDescriptor(node) ?? throw new InvalidOperationException(node.GetPropertyValue("DESCRIPTOR"));

            return new Parameter(new DescriptorSection(descriptor.DescriptorNode, property), new PropertySection(property),
                GetDisplayName(descriptor, nameConverter), registerShift);
        }

        private DescriptorSection FindDescriptor(DescriptionItem node)
        {
            var descriptorName = node.GetPropertyValue("DESCRIPTOR");
            var descriptor = _descriptors
                .GetItemWithChildren()
                .GetNodes("DESCRIPTOR")
                .FirstOrDefault(item => string.Equals(item.OpeningAttributes, descriptorName, StringComparison.OrdinalIgnoreCase));
            return descriptor == null ? null : new DescriptorSection(descriptor);
        }

        private static string GetDisplayName(DescriptorSection descriptor, TypeConverter nameConverter)
        {
            var displayName = descriptor?.GetCurrentCultureDisplayName();
            return displayName == null ? null : (string)nameConverter.ConvertFrom(null, CultureInfo.InvariantCulture, displayName);
        }
    }
}
