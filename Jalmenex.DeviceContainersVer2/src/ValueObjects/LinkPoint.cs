using System;
using System.Collections.Generic;
using DomainTemplates;

namespace Jalmenex.DeviceContainersVer2.ValueObjects
{
    /// <summary>
    /// End of a link: a node of a container, given by its index among the value nodes (-1 when
    /// unknown), by its value, or by both; or the storage parameter.
    /// </summary>
    public sealed class LinkPoint : ValueObject<LinkPoint>
    {
        private LinkPoint(string containerName, int nodeIndex, string value, bool isStorageParameter)
        {
            ContainerName = containerName;
            NodeIndex = nodeIndex;
            Value = value;
            IsStorageParameter = isStorageParameter;
        }

        public string ContainerName { get; }

        public int NodeIndex { get; }

        public string Value { get; }

        public bool IsStorageParameter { get; }

        public static LinkPoint Create(string containerName, int nodeIndex)
        {
            return AsContainerNodeWithIndex(containerName, nodeIndex);
        }

        public static LinkPoint AsContainerNodeWithIndex(string containerName, int nodeIndex)
        {
            return new LinkPoint(containerName ?? throw new ArgumentNullException(nameof(containerName)), nodeIndex, null, false);
        }

        public static LinkPoint AsContainerNodeWithValueAndIndex(string containerName, int nodeIndex, string value)
        {
            return new LinkPoint(containerName ?? throw new ArgumentNullException(nameof(containerName)), nodeIndex, value, false);
        }

        public static LinkPoint AsStorageParameter()
        {
            return new LinkPoint(null, -1, null, true);
        }

        /// <summary>
        /// True when both points name the same container and the same node, by index or by value,
        /// whichever both of them know.
        /// </summary>
        internal bool PointsToSameNode(LinkPoint other)
        {
            if (IsStorageParameter || other.IsStorageParameter)
            {
                return IsStorageParameter && other.IsStorageParameter;
            }

            return string.Equals(ContainerName, other.ContainerName, StringComparison.InvariantCulture) &&
                   (NodeIndex >= 0 && NodeIndex == other.NodeIndex ||
                    Value != null && string.Equals(Value, other.Value, StringComparison.Ordinal));
        }

        /// <summary>
        /// The same point with the container named by its variable in the linker file.
        /// </summary>
        internal LinkPoint ToVariablePoint(IGenerateVariableNameService generateVariableNameService)
        {
            return IsStorageParameter
                ? this
                : new LinkPoint(generateVariableNameService.GetVariableNameByContainerName(ContainerName), NodeIndex, Value, false);
        }

        protected override IEnumerable<object> GetEqualityAttributes()
        {
            yield return ContainerName;
            yield return NodeIndex;
            yield return Value;
            yield return IsStorageParameter;
        }
    }
}
