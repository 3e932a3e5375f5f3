/*
 * Finds the index of a node in a container descriptor's node catalogue by parameter id, by
 * variable, by variable location or by a given descriptor item. Variable and location lookups walk
 * the flattened catalogue with a NodeThatDescribeVariableSpecification predicate. Descriptor
 * lookups delegate to the library's FindNodeIndexService over only the nodes that carry a value.
 * FindByParameterId first resolves the DESCRIPTOR node and then reuses FindByDescriptor.
 */
namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Services
{
    using System;
    using System.Linq;
    using Model;
    using Jalmenex.DeviceContainersVer2;
    using Jalmenex.DeviceContainersVer2.Services;
    using ProgramRelayFBD.DomainLayer.ContainersVer2.Master;
    using ProgramRelayFBD.Properties;
    using DtoWriteClasses = Jalmenex.DeviceContainersVer2;

    public sealed class FindNodeIndexService : DomainLayer.ContainersVer2.IFindNodeIndexService
    {
        /// <summary>
        /// Library implementation created in the constructor; it does the actual index search for
        /// FindByDescriptor.
        /// </summary>
        private readonly DtoWriteClasses.Services.IFindNodeIndexService _findNodeIndexService;

        public FindNodeIndexService()
        {
            _findNodeIndexService = new DtoWriteClasses.Services.FindNodeIndexService();
        }

        public int FindByParameterId(string parameterId, ContainerDescriptor containerDescriptor)
        {
            // Takes the first descriptors section and throws CompilerException when there is none.
            // From it, picks the DESCRIPTOR node whose M0x0d property equals parameterId by
            // case-sensitive ordinal comparison. No match raises CompilerException naming the
            // parameter and the container.
            var descriptor = (containerDescriptor.GetDescriptorsSections().FirstOrDefault() ?? throw new CompilerException())
                .Children.GetNodes("DESCRIPTOR")
                .FirstOrDefault(item => string.Equals(item.GetPropertyValue("M0x0d"), parameterId, StringComparison.Ordinal))
                       ?? throw new CompilerException(string.Format(
                           Resources.ContainerParameterNotFound,
                           parameterId,
                           containerDescriptor.Name));
            return FindByDescriptor(descriptor, containerDescriptor);
        }

        public int FindByVariable(Jalmenex.ProgrammableRelay.BaseVariable variable, ContainerDescriptor containerDescriptor)
        {
            // Only this lookup checks its argument; FindByVariableLocation hands its location
            // straight to the specification.
            if (variable == null)
            {
                throw new ArgumentNullException(nameof(variable));
            }

            var specification = new NodeThatDescribeVariableSpecification(variable, containerDescriptor);
            return containerDescriptor.GetNodeCatalogs()
                .GetItemWithChildren()
                .FindNodeWithValueIndex(specification.IsSatisfied);
        }

        public int FindByVariableLocation(VariableLocation location, ContainerDescriptor containerDescriptor)
        {
            var specification = new NodeThatDescribeVariableSpecification(location, containerDescriptor);
            return containerDescriptor.GetNodeCatalogs()
                .GetItemWithChildren()
                .FindNodeWithValueIndex(specification.IsSatisfied);
        }

        public int FindByDescriptor(DtoWriteClasses.DescriptionItem descriptor, ContainerDescriptor containerDescriptor)
        {
            // Only nodes containing a value are searched, so the index counts positions within
            // that filtered sequence. FindNodeValueService.FindByNodeIndex builds the same
            // sequence.
            var descriptions = containerDescriptor.GetNodeCatalogs().GetItemWithChildren().WhereNodeContainsValue();

            // A null result from the library becomes -1, so callers must treat -1 as not found
            // rather than expect an exception.
            return _findNodeIndexService.FindByDescriptor(descriptor, descriptions) ?? -1;
        }
    }
}
