/*
 * Build loads the single master Modbus container, takes its one properties section, its one
 * descriptors section and its first node catalog, and then fills them in two passes. The first
 * pass turns each variable node into a parameter type and finds the matching input or output
 * property. It then creates a descriptor with the next id from UniqueIdManager and adds the
 * descriptor and its node. The second pass adds each slave catalog's property and descriptor
 * sections, its device nodes with their descriptors, and then the catalog itself as a section.
 * StoreContainer is called only after both passes finish.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalmenex.DeviceContainersVer2;
using Jalmenex.DeviceContainersVer2.Entities;
using Jalmenex.DeviceContainersVer2.ValueObjects;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Factories;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Services;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Specifications;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.Master;

/// <summary>
/// Fills the description of the master Modbus container: a parameter for every variable the
/// master polls or writes, in the first node catalog of the container, and the catalog of each
/// slave device with its parameters; the container is then saved.
/// </summary>
internal sealed class BuildMasterModbusContainerService
{
    private readonly IContainerRepository _containerRepository;
    private readonly IFindParameterPropertyService _findParameterPropertyService;
    private readonly ParameterDescriptorFactory _parameterDescriptorFactory;
    private readonly UniqueIdManager _uniqueIdManager;

    public BuildMasterModbusContainerService(IContainerRepository containerRepository, IFindParameterPropertyService findParameterPropertyService,
        ParameterDescriptorFactory parameterDescriptorFactory, UniqueIdManager uniqueIdManager)
    {
        _containerRepository = containerRepository ?? throw new ArgumentNullException(nameof(containerRepository));
        _findParameterPropertyService = findParameterPropertyService ?? throw new ArgumentNullException(nameof(findParameterPropertyService));
        _parameterDescriptorFactory = parameterDescriptorFactory ?? throw new ArgumentNullException(nameof(parameterDescriptorFactory));
        _uniqueIdManager = uniqueIdManager ?? throw new ArgumentNullException(nameof(uniqueIdManager));
    }

    /// <summary>
    /// A variable whose type the container has no property for throws InvalidOperationException,
    /// as does a master container without its properties, descriptors or node catalog.
    /// </summary>
    public void Build(IEnumerable<NodeThatDescribeVariable> nodes, NodeCatalogByDevice[] catalogs)
    {
        // SingleOrDefault gives null when there is no master container, which becomes
        // InvalidOperationException here; more than one such container makes SingleOrDefault throw
        // InvalidOperationException itself.
        var container = _containerRepository.LoadContainersBySpecification(MasterModbusContainerSpecification.Instance).SingleOrDefault()
                        ?? throw new InvalidOperationException();
        // Both sections must also be unique: none or more than one throws
        // InvalidOperationException.
        var properties = container.GetPropertiesSections().SingleOrDefault() ?? throw new InvalidOperationException();
        var descriptors = container.GetDescriptorsSections().SingleOrDefault() ?? throw new InvalidOperationException();
        // Only the first node catalog takes the variables, even when the container holds more.
        var variablesCatalog = container.GetNodeCatalogs().FirstOrDefault() ?? throw new InvalidOperationException();

        foreach (var node in nodes)
        {
            // The parameter type is derived from the node's variable type together with its
            // mapping type.
            var parameterType = ParameterType.FromVariableType(node.VariableType, node.MappingType);
            // The property is chosen among the properties section's children by direction, type
            // name and size; the exception message carries only the type name.
            var propertyNode = _findParameterPropertyService.FindBy(node.IsInput, parameterType.TypeName, parameterType.Size, properties.Children)
                               ?? throw new InvalidOperationException(parameterType.TypeName);
            // GetNextId is called once per node, so the new descriptors get ids in the order the
            // nodes arrive.
            var parameterDescriptor = _parameterDescriptorFactory.CreateByNodeThatDescribeRemoteNetworkVariable(node, propertyNode, _uniqueIdManager.GetNextId());
            // The descriptor goes to the container's descriptors section, while its node goes to
            // the variables catalog.
            descriptors.Children.Add(parameterDescriptor.DescriptorNode);
            variablesCatalog.Children.Add(parameterDescriptor.Node);
        }

        foreach (var catalog in catalogs)
        {
            // The catalog's own property and descriptor sections become children of the
            // container's sections, next to the ones filled above.
            properties.Children.Add(catalog.PropertySection);
            descriptors.Children.Add(catalog.DescriptorSection);
            foreach (var deviceNode in catalog.Nodes)
            {
                // Device nodes are put into the slave catalog and their descriptors into the
                // shared descriptors section before the catalog is added to the container.
                catalog.Catalog.Children.Add(deviceNode.Node);
                descriptors.Children.Add(deviceNode.DescriptorSection);
            }

            container.AddSection(catalog.Catalog);
        }

        _containerRepository.StoreContainer(container);
    }
}
