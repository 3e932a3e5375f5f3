/*
 * Reads the single master Modbus container and walks every catalog node that holds a value. Each
 * node is paired with the PROPERTY node named by its PROPERTY value, and its VALUE attribute is
 * read as an address. A node's end is that address plus the property's type size, and the largest
 * end is kept separately for input and output properties. Nodes without a matching property or
 * address are skipped, so a container without such nodes gives (0, 0).
 */
using System;
using System.Linq;
using Jalmenex.DeviceContainersVer2;
using Jalmenex.DeviceContainersVer2.Entities;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Specifications;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.Master;

/// <summary>
/// The input and output areas that the nodes of the master Modbus container already take: the end
/// of the last input node and the end of the last output node, where the added nodes start.
/// </summary>
public sealed class DetermineBusyInputAndOutputAreasOfMasterContainer : IDetermineBusyInputAndOutputAreasOfMasterContainer
{
    public (int, int) GetBusyAreas(IContainerRepository containerRepository)
    {
        if (containerRepository == null) throw new ArgumentNullException(nameof(containerRepository));

        // No master container, or more than one, throws InvalidOperationException, as in the
        // container build.
        var container = containerRepository.LoadContainersBySpecification(MasterModbusContainerSpecification.Instance).SingleOrDefault()
            ?? throw new InvalidOperationException();
        // The property nodes are read once into a list, so each catalog node is matched without
        // walking the properties section again.
        var properties = container.GetPropertiesSections().GetItemWithChildren().GetNodes("PROPERTY").ToList();

        int busyInput = 0;
        int busyOutput = 0;
        foreach (var node in container.GetNodeCatalogs().GetItemWithChildren().WhereNodeContainsValue())
        {
            var propertyName = node.GetPropertyValue("PROPERTY");
            // The property is matched by an ordinal, case-sensitive comparison of its opening
            // attributes with the node's PROPERTY value; the first match wins.
            var propertyNode = properties.FirstOrDefault(item => string.Equals(item.OpeningAttributes, propertyName, StringComparison.Ordinal));
            var address = node.GetPropertyAttribute("VALUE");
            if (propertyNode == null || address == null)
            {
                continue;
            }

            // An address that parses to 16 with a type size of 4 gives an end of 20. Taking the
            // maximum makes node order irrelevant.
            int end = address.ParseWithHexRecognitionAsInt() + new PropertySection(propertyNode).TypeSize;
            if (PropertySection.IsInputParameter(propertyNode))
            {
                busyInput = Math.Max(busyInput, end);
            }
            else
            {
                busyOutput = Math.Max(busyOutput, end);
            }
        }

        // The tuple holds the input end first and the output end second.
        return (busyInput, busyOutput);
    }
}
