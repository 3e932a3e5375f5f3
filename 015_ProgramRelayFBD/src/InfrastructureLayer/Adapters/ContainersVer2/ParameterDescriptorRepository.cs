/*
 * Keeps parameter descriptors in memory in two lists: one whose descriptors may share a property
 * node with earlier ones, and one whose descriptors keep their own node. Adding to the shared list
 * first looks for a stored node with the same READ, WRITE, OPERATIVE and KOMPLEX_TYPES flags, TYPE
 * and SIZE. If one is found, it replaces the new descriptor's node and the opening-attribute check
 * is skipped. Both add paths reject a descriptor already held in either list. When a node is kept,
 * they also reject an opening-attribute string already used by any stored node.
 */
using Jalmenex.DeviceContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2
{
    public sealed class ParameterDescriptorRepository : IParameterDescriptorRepository
    {
        private readonly List<ParameterDescriptor> _parameters;
        private readonly List<ParameterDescriptor> _parametersWithUniqueProperties;

        public ParameterDescriptorRepository()
        {
            _parameters = new List<ParameterDescriptor>();
            _parametersWithUniqueProperties = new List<ParameterDescriptor>();
        }

        public void AddParameterDescriptor(ParameterDescriptor parameterDescriptor)
        {
            EnforceUniqueParameterInvariant(parameterDescriptor);

            // The search covers only the shared list, so nodes of descriptors added as unique are
            // never reused.
            var node = FindSamePropertyNode(parameterDescriptor.PropertyNode);
            if (node != null)
            {
                // After this, the descriptor points at the matched node.
                parameterDescriptor.PropertyNode = node;
            }
            else
            {
                ValidateOpeningAttributes(parameterDescriptor.PropertyNode.OpeningAttributes);
            }

            _parameters.Add(parameterDescriptor);
        }

        public void AddParameterDescriptorWithUniqueProperty(ParameterDescriptor parameterDescriptor)
        {
            EnforceUniqueParameterInvariant(parameterDescriptor);
            ValidateOpeningAttributes(parameterDescriptor.PropertyNode.OpeningAttributes);

            _parametersWithUniqueProperties.Add(parameterDescriptor);
        }

        public IEnumerable<ParameterDescriptor> LoadAll()
        {
            // Shared-node descriptors come first, followed by the unique ones, each in the order
            // they were added.
            return _parameters.Concat(_parametersWithUniqueProperties);
        }

        public IEnumerable<ParameterDescriptor> LoadWithNonUniqueProperties()
        {
            return _parameters;
        }

        private DescriptionItem FindSamePropertyNode(DescriptionItem propertyNode)
        {
            return _parameters.Select(item => item.PropertyNode).FindPropertyNode(
                propertyNode.GetPropertyValue("READ")?.Contains("YES") ?? false,
                propertyNode.GetPropertyValue("WRITE")?.Contains("YES") ?? false,
                propertyNode.GetPropertyValue("OPERATIVE")?.Contains("YES") ?? false,
                propertyNode.GetPropertyValue("KOMPLEX_TYPES")?.Contains("YES") ?? false,
                propertyNode.GetPropertyValue("TYPE"),
                int.TryParse(propertyNode.GetPropertyValue("SIZE"), out var parameterSize) ? parameterSize : -1);
        }

        private void ValidateOpeningAttributes(string openingAttribute)
        {
            if (_parameters.Concat(_parametersWithUniqueProperties)
                .Select(item => item.PropertyNode.OpeningAttributes)
                .Any(item => string.Equals(item, openingAttribute, StringComparison.InvariantCulture)))
            {
                throw new InvalidOperationException();
            }
        }

        private void EnforceUniqueParameterInvariant(ParameterDescriptor parameter)
        {
            // Presence is decided by IndexOf, which relies on ParameterDescriptor's Equals.
            if (_parameters.IndexOf(parameter) >= 0 || _parametersWithUniqueProperties.IndexOf(parameter) >= 0)
            {
                throw new InvalidOperationException();
            }
        }
    }
}
