/*
 * Gathers description nodes from parameter descriptors into three lists: catalog nodes, property
 * nodes and descriptor nodes. Property nodes are deduplicated by matching their READ, WRITE,
 * OPERATIVE and KOMPLEX_TYPES flags, TYPE and SIZE against the nodes already stored. Descriptor
 * and catalog nodes are appended as given. The getters return the backing lists themselves, so
 * callers see nodes added later.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Jalmenex.DeviceContainersVer2;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2
{
    public sealed class ParameterDescriptionRepository
    {
        private readonly List<DescriptionItem> _propertyNodes;
        private readonly List<DescriptionItem> _nodeCatalogs;
        private readonly List<DescriptionItem> _descriptorNodes;

        public ParameterDescriptionRepository()
        {
            _nodeCatalogs = new List<DescriptionItem>();
            _propertyNodes = new List<DescriptionItem>();
            _descriptorNodes = new List<DescriptionItem>();
        }

        public DescriptionItem FindPropertyNode(bool isInput, string typeName, int typeSize)
        {
            // Arguments follow the order used in ContainsPropertyNode, so isInput is matched as
            // the WRITE flag, with READ and OPERATIVE passed as true and KOMPLEX_TYPES as false.
            return _propertyNodes.FindPropertyNode(true, isInput, true, false, typeName, typeSize);
        }

        public void AddParameterNodes(ParameterDescriptor parameterDescriptor)
        {
            // Tags are checked before anything is stored. A wrong descriptor tag throws after the
            // property node has already been added, and the catalog node is then not added.
            this.AddProperty(parameterDescriptor.PropertyNode);
            this.AddDescriptor(parameterDescriptor.DescriptorNode);
            _nodeCatalogs.Add(parameterDescriptor.Node);
        }

        public void AddProperty(DescriptionItem propertyNode)
        {
            // The comparison is ordinal and case-sensitive, so "property" is rejected.
            if (!string.Equals(propertyNode.Tag, "PROPERTY", StringComparison.Ordinal))
            {
                throw new InvalidOperationException();
            }
            // A matching node is skipped silently, so adding the same property twice keeps one
            // entry.
            if (!this.ContainsPropertyNode(propertyNode))
            {
                _propertyNodes.Add(propertyNode);
            }
        }

        public void AddDescriptor(DescriptionItem descriptorNode)
        {
            if (!string.Equals(descriptorNode.Tag, "DESCRIPTOR", StringComparison.Ordinal))
            {
                throw new InvalidOperationException();
            }
            // There is no duplicate check here, so repeated descriptors accumulate.
            _descriptorNodes.Add(descriptorNode);
        }

        public IEnumerable<DescriptionItem> GetAllNodeCatalogs()
        {
            return _nodeCatalogs;
        }

        public IEnumerable<DescriptionItem> GetAllPropertyNodes()
        {
            return _propertyNodes;
        }

        public IEnumerable<DescriptionItem> GetAllDescriptorNodes()
        {
            return _descriptorNodes;
        }

        private bool ContainsPropertyNode(DescriptionItem propertyNode)
        {
            // A missing flag counts as false, and a flag value matches when it contains "YES".
            // SIZE "16" gives 16, while a missing or non-numeric SIZE gives -1.
            return _propertyNodes.FindPropertyNode(
                propertyNode.GetPropertyValue("READ")?.Contains("YES") ?? false,
                propertyNode.GetPropertyValue("WRITE")?.Contains("YES") ?? false,
                propertyNode.GetPropertyValue("OPERATIVE")?.Contains("YES") ?? false,
                propertyNode.GetPropertyValue("KOMPLEX_TYPES")?.Contains("YES") ?? false,
                propertyNode.GetPropertyValue("TYPE"),
                int.TryParse(propertyNode.GetPropertyValue("SIZE"), out int result) ? result : -1) != null;
        }
    }
}
