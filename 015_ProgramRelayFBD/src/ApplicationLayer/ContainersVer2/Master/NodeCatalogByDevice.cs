/*
 * Immutable grouping of one device's catalog item, property and descriptor sections and its
 * parameter nodes, keyed by DeviceId.
 */
using Jalmenex.DeviceContainersVer2;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.Master;

internal class NodeCatalogByDevice {
    public Guid DeviceId { get; }
    public DescriptionItem Catalog { get; }
    public NodeByDeviceParameter[] Nodes { get; }
    public DescriptionItem PropertySection { get; }
    public DescriptionItem DescriptorSection { get; }

    internal NodeCatalogByDevice(Guid deviceId, DescriptionItem catalog, IEnumerable<NodeByDeviceParameter> nodes, DescriptionItem propertySection, DescriptionItem descriptorSection) {
        DeviceId = deviceId;
        Catalog = catalog;
        // ToArray copies the nodes once, so later changes to the source sequence do not reach
        // Nodes, and a null sequence throws.
        Nodes = nodes.ToArray();
        PropertySection = propertySection;
        DescriptorSection = descriptorSection;
    }

}
