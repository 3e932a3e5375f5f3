/*
 * Builds the parameter nodes for one device in the master Modbus container: always a
 * device-address node, plus an IP-address node when an IP address is supplied. Each node pairs a
 * descriptor, which carries a register, a default value, limits and a mapping mode, with a
 * variable node that points at the matching unsigned property element. Input addresses come from
 * the shared address allocator, and descriptor unique ids come from the node id manager.
 * BuildNodesByDeviceParameters is an iterator, so the container lookups, id draws and allocations
 * happen only when it is enumerated, and they run again on each enumeration.
 */
namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.Master;

using System.Linq;
using DomainLayer.ContainersVer2.Specifications;
using Jalmenex.DeviceContainersVer2;
using Jalmenex.DeviceContainersVer2.Entities;
using Jalmenex.ProgrammableRelay;

internal class BuildDeviceNodesForMasterContainerService : IBuildDeviceNodesForMasterContainerService
{
    /// <summary>
    /// Parameter size used both to find the property element and to request the input address; the
    /// IP parameter below uses 4, one per address byte.
    /// </summary>
    private const int DeviceAddressParameterSize = 2;
    /// <summary>
    /// These bounds are written as the minimum and maximum values of the device-address descriptor.
    /// </summary>
    private const int DeviceAddressMinValue = 1;
    private const int DeviceAddressMaxValue = 247;
    private const int DeviceIpAddressParameterSize = 4;

    private readonly DomainLayer.ContainersVer2.Services.IFindParameterPropertyService _findParameterPropertyService;
    private readonly DomainLayer.ContainersVer2.IContainerRepository _containerRepository;
    private readonly UniqueIdManager _nodeUidManager;
    private readonly ICalculateDeviceParameterRegisterService _calculateDeviceParameterRegisterService;
    private readonly IMasterContainerInputOutputAddressAllocator _addressAllocator;

    public BuildDeviceNodesForMasterContainerService(
        DomainLayer.ContainersVer2.Services.IFindParameterPropertyService findParameterPropertyService,
        DomainLayer.ContainersVer2.IContainerRepository containerRepository,
        UniqueIdManager nodeUidManager,
        ICalculateDeviceParameterRegisterService calculateDeviceParameterRegisterService,
        IMasterContainerInputOutputAddressAllocator addressAllocator)
    {
        this._findParameterPropertyService = findParameterPropertyService ?? throw new System.ArgumentNullException(nameof(findParameterPropertyService));
        this._containerRepository = containerRepository ?? throw new System.ArgumentNullException(nameof(containerRepository));
        this._nodeUidManager = nodeUidManager ?? throw new System.ArgumentNullException(nameof(nodeUidManager));
        this._calculateDeviceParameterRegisterService = calculateDeviceParameterRegisterService ?? throw new System.ArgumentNullException(nameof(calculateDeviceParameterRegisterService));
        this._addressAllocator = addressAllocator;
    }

    public System.Collections.Generic.IEnumerable<NodeByDeviceParameter> BuildNodesByDeviceParameters(int catalogNumber, uint deviceAddress, System.Net.IPAddress? ipAddress = null)
    {
        // Exactly one master Modbus container must exist. None throws InvalidOperationException,
        // and SingleOrDefault throws on more than one.
        var container = this._containerRepository.LoadContainersBySpecification(MasterModbusContainerSpecification.Instance).SingleOrDefault() ??
            throw new System.InvalidOperationException();

        // The container must have a single properties section; its children are the candidates
        // searched for matching parameter properties.
        var properties = container.GetPropertiesSections().SingleOrDefault()?.Children.ToArray() ??
            throw new System.InvalidOperationException();
        var deviceAddressPropertyMasterElement =
            this._findParameterPropertyService.FindBy(true, "UNSIGNED", DeviceAddressParameterSize, properties) ?? throw new System.InvalidOperationException();
        // The address node is yielded first, so its input address is requested before the IP
        // node's.
        yield return this.BuildNodeByDeviceAddress(catalogNumber, deviceAddress, this._addressAllocator.GetInputAddress(DeviceAddressParameterSize), deviceAddressPropertyMasterElement);

        if (ipAddress is not null)
        {
            // The IP parameter needs its own 4-sized property element; a missing element throws
            // only when an IP address is given.
            var deviceIpAddressPropertyMasterElement =
                this._findParameterPropertyService.FindBy(true, "UNSIGNED", DeviceIpAddressParameterSize, properties) ?? throw new System.InvalidOperationException();
            yield return this.BuildNodeByDeviceIpAddress(catalogNumber, ipAddress, this._addressAllocator.GetInputAddress(DeviceIpAddressParameterSize), deviceIpAddressPropertyMasterElement);
        }
    }

    private NodeByDeviceParameter BuildNodeByDeviceAddress(int catalogNumber, uint deviceAddress, int parameterAddress, DescriptionItem propertySection)
    {
        // For catalog number 5, the descriptor is tagged "DES_DEV5_ADDR_SET" and the variable node
        // "VAL_DEV5_ADDR_SET". The variable node carries the descriptor tag, which links the two.
        var descriptorSectionAttributes = $"DES_DEV{catalogNumber}_ADDR_SET";
        var descriptor = new DescriptorSection(new DescriptionItem("DESCRIPTOR", null, null) { OpeningAttributes = descriptorSectionAttributes }, null)
            .SetUniqueId(this._nodeUidManager.GetNextId())
            .SetCurrentCultureDisplayName(Properties.Resources.DeviceAddressParameterDisplayName);
        // The register comes from the catalog number, and the default value is the device address
        // as given, bounded by 1 and 247. The mapping mode is written as the enum's integer value.
        var descriptorNode = descriptor.SetModbusRegister(this._calculateDeviceParameterRegisterService.CalculateDeviceAddressRegister(catalogNumber).ToString())
            .SetDefaultValue(deviceAddress.ToString())
            .SetMinimumValue(DeviceAddressMinValue.ToString())
            .SetMaximumValue(DeviceAddressMaxValue.ToString())
            .SetMappingMode(((int)MappingMode.D24b8).ToString()).DescriptorNode;

        // Convert.ToUInt16 throws OverflowException when the allocated address is negative or
        // above 65535.
        var variableNode = NodeFactory.Create($"VAL_DEV{catalogNumber}_ADDR_SET", System.Convert.ToUInt16(parameterAddress), propertySection.OpeningAttributes, descriptorSectionAttributes);
        return new NodeByDeviceParameter("Address", parameterAddress, variableNode, descriptorNode);
    }

    private NodeByDeviceParameter BuildNodeByDeviceIpAddress(int catalogNumber, System.Net.IPAddress ipAddress, int parameterAddress, DescriptionItem propertySection)
    {
        var descriptorSectionAttributes = $"DES_DEV{catalogNumber}_IP_SET";
        var descriptor = new DescriptorSection(new DescriptionItem("DESCRIPTOR", null, null) { OpeningAttributes = descriptorSectionAttributes }, null)
            .SetUniqueId(this._nodeUidManager.GetNextId())
            .SetCurrentCultureDisplayName(Properties.Resources.DeviceIpAddressParameterDisplayName);
        // The IP default value is written as one hex literal, and the descriptor sets no minimum
        // or maximum values.
        var descriptorNode = descriptor.SetModbusRegister(this._calculateDeviceParameterRegisterService.CalculateDeviceIpAddressRegister(catalogNumber).ToString())
            .SetDefaultValue(ConvertIpAddressToHex())
            .SetMappingMode(((int)MappingMode.D32b4).ToString()).DescriptorNode;

        var variableNode = NodeFactory.Create($"VAL_DEV{catalogNumber}_IP_SET", System.Convert.ToUInt16(parameterAddress), propertySection.OpeningAttributes, descriptorSectionAttributes);
        return new NodeByDeviceParameter("IpAddress", parameterAddress, variableNode, descriptorNode);

        string ConvertIpAddressToHex()
        {
            var bytes = ipAddress.GetAddressBytes();
            return $"0x{bytes[0]:X2}{bytes[1]:X2}{bytes[2]:X2}{bytes[3]:X2}";
        }
    }
}
