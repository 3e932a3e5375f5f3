using System;
using System.Collections.Generic;
using System.Linq;
using Jalmenex.DeviceContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2;

/// <summary>
/// Before the linker file is written, every link point that names a node of a container by its
/// value is written with the index the node has in the container as it is now built: the
/// CONTAINERS section tells which container a variable of the links stands for.
/// </summary>
public sealed class UpdateLinkNodesService : IUpdateLinkNodesService
{
    public void Update(IEnumerable<DescriptionItem> linksNode, IContainerRepository containerRepository)
    {
        var items = linksNode.ToList();
        var containers = items.GetNodes("CONTAINERS").SingleOrDefault();
        if (containers == null)
        {
            return;
        }

        var indexes = new Dictionary<(string, string), int>();
        int FindNodeIndex(string variableName, string nodeValue)
        {
            if (!indexes.TryGetValue((variableName, nodeValue), out var index))
            {
                var containerName = containers.GetPropertyValue(variableName);
                index = containerName == null
                    ? -1
                    : containerRepository.LoadContainerByName(DescriptionItem.GetTemplateContainerName(containerName))
                        .GetNodeCatalogs()
                        .GetItemWithChildren()
                        .FindNodeWithValueIndex(item => string.Equals(item.GetPropertyValue("VALUE"), nodeValue, StringComparison.Ordinal));
                indexes.Add((variableName, nodeValue), index);
            }
            return index;
        }

        foreach (var links in items.GetNodes("LINKS"))
        {
            links.ResolveNodeValues(FindNodeIndex);
        }
    }
}
