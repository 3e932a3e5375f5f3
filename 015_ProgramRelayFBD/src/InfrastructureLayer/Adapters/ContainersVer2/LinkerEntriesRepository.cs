/*
 * Answers linker queries from parsed description items, taking the single LINKS node and the
 * single CONTAINERS node at construction. A container name is first turned into variable names by
 * collecting the CONTAINERS properties whose value equals it. The links are then filtered to those
 * whose target names one of those variables, and the attached modifiers are yielded.
 */
using System.Linq;
using System.Collections.Generic;
using Jalmenex.DeviceContainersVer2;
using Jalmenex.DeviceContainersVer2.ValueObjects;
using ProgramRelayFBD.DomainLayer.ContainersVer2;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2
{
    public class LinkerDescriptionItemRepositorySettings
    {
        /// <summary>
        /// Defaults to the logic bin device path; only code in the same assembly can change it.
        /// </summary>
        public string BaseBinDevicePath { get; internal set; } = JalmenexLogicFolderPath.JalmenexLogicBinDevicePath;
    }

    public class LinkerEntriesRepository : ILinkerEntriesRepository
    {
        private readonly DescriptionItem _links;
        private readonly DescriptionItem _containers;

        public LinkerEntriesRepository(IEnumerable<DescriptionItem> linkerFileDescriptionItems)
        {
            // Copied to a list so the two GetNodes lookups do not enumerate the caller's sequence
            // twice.
            linkerFileDescriptionItems = linkerFileDescriptionItems.ToList();
            // Throws InvalidOperationException both when the node is absent and, through
            // SingleOrDefault, when it appears more than once.
            _links = linkerFileDescriptionItems.GetNodes("LINKS").SingleOrDefault() ?? throw new System.InvalidOperationException();
            _containers = linkerFileDescriptionItems.GetNodes("CONTAINERS").SingleOrDefault() ?? throw new System.InvalidOperationException();
        }

        public IEnumerable<Modifier> GetModifiersByContainerName(string containerName)
        {
            var variableNames = _containers.GetPropertyNamesByValue(containerName);

            // For example, if CONTAINERS maps properties A and B to the value Cont1, asking for
            // Cont1 returns the modifiers of links whose target ContainerName is A or B. The names
            // are compared case-sensitively under invariant culture, and the query is deferred, so
            // it reruns on each enumeration.
            return _links.GetAllLinksWithModifiers()
                .Where(linkModifier => variableNames.Any(variableName => string.Equals(linkModifier.Item2.ContainerName, variableName, System.StringComparison.InvariantCulture)))
                .Select(linkModifier => linkModifier.Item1);
        }

        public IEnumerable<Modifier> GetDefaultValueModifierByLinkPoint(LinkPoint linkPoint)
        {
            // Unlike the other queries, this one is evaluated eagerly into a list.
            return _links.GetContainerLinksWithModifiers(linkPoint).Where(match => match.IsDefaultValue()).ToList();
        }

        public IEnumerable<string> GetVariableNamesByContainerName(string containerName)
        {
            return _containers.GetPropertyNamesByValue(containerName);
        }

        public IEnumerable<Modifier> GetModifiersByContainerNameAndNodeIndex(string containerName, int nodeIndex)
        {
            var variableNames = _containers.GetPropertyNamesByValue(containerName);

            // Same match as the container-name query, further restricted to links whose target
            // NodeIndex equals the given index.
            return _links.GetAllLinksWithModifiers()
                .Where(linkModifier => variableNames.Any(variableName => string.Equals(linkModifier.Item2.ContainerName, variableName, System.StringComparison.InvariantCulture)) && linkModifier.Item2.NodeIndex == nodeIndex)
                .Select(linkModifier => linkModifier.Item1);
        }

        public IEnumerable<Modifier> GetModifiersByContainerNameAndNodeValue(string containerName, string nodeValue)
        {
            var variableNames = _containers.GetPropertyNamesByValue(containerName);

            return _links.GetAllLinksWithModifiers()
                .Where(linkModifier => variableNames.Any(variableName => string.Equals(linkModifier.Item2.ContainerName, variableName, System.StringComparison.InvariantCulture)) && linkModifier.Item2.Value.Equals(nodeValue))
                .Select(linkModifier => linkModifier.Item1);
        }
    }
}
