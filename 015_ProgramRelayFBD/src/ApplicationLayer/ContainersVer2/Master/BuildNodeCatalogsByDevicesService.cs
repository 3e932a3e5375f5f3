using Jalmenex.DeviceContainersVer2.Entities;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Master;
using System;
using System.Collections.Generic;
using System.Linq;

using DescriptionItem = Jalmenex.DeviceContainersVer2.DescriptionItem;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.Master;

/// <summary>
/// Сервис, создающий каталоги узлов по устройствам.
/// </summary>
internal class BuildNodeCatalogsByDevicesService
{
    /// <summary>
    /// Сервис для создания узлов устройства в каталоге ведущей подсистемы.
    /// </summary>
    private readonly IBuildDeviceNodesForMasterContainerService _buildDeviceNodesForMasterContainerService;

    /// <summary>
    /// Менеджер, генерирующий уникальные полные значения свойств узлов.
    /// </summary>
    private readonly UniquePropertyNodeFullValueManager _fullValueManager;

    /// <summary>
    /// Менеджер, генерирующий уникальные идентификаторы.
    /// </summary>
    private readonly Jalmenex.ProgrammableRelay.UniqueIdManager _idManager;

    /// <summary>
    /// Репозиторий, предоставляющий описания устройств.
    /// </summary>
    private readonly IDeviceDescriptionRepository _deviceDescriptionRepository;

    /// <summary>
    /// Создаёт объект сервиса.
    /// </summary>
    /// <param name="buildDeviceNodesForMasterContainerService">Сервис для создания узлов устройства в каталоге ведущей подсистемы.</param>
    /// <param name="fullValueManager">Менеджер, генерирующий уникальные полные значения свойств узлов.</param>
    /// <param name="idManager">Менеджер, генерирующий уникальные идентификаторы.</param>
    /// <param name="deviceDescriptionRepository">Репозиторий, предоставляющий описания устройств.</param>
    internal BuildNodeCatalogsByDevicesService(IBuildDeviceNodesForMasterContainerService buildDeviceNodesForMasterContainerService, UniquePropertyNodeFullValueManager fullValueManager, Jalmenex.ProgrammableRelay.UniqueIdManager idManager, IDeviceDescriptionRepository deviceDescriptionRepository)
    {
        _buildDeviceNodesForMasterContainerService = buildDeviceNodesForMasterContainerService ?? throw new ArgumentNullException(nameof(buildDeviceNodesForMasterContainerService));
        _fullValueManager = fullValueManager ?? throw new ArgumentNullException(nameof(fullValueManager));
        _idManager = idManager ?? throw new ArgumentNullException(nameof(idManager));
        _deviceDescriptionRepository = deviceDescriptionRepository ?? throw new ArgumentNullException(nameof(deviceDescriptionRepository));
    }

    /// <summary>
    /// Создаёт каталоги узлов по устройствам.
    /// </summary>
    /// <param name="devices">Устройства.</param>
    /// <returns>Каталоги узлов по устройствам.</returns>
    public IEnumerable<NodeCatalogByDevice> Build(IEnumerable<RemoteSlaveDeviceModel> devices)
    {
        // Numbering starts at 1 and counts every enumerated device, so the Nth device gets PR_DEVN
        // and DESC_DEVN, and the same number goes to the parameter node builder.
        var deviceNumber = 1;
        // The method is an iterator: nothing runs until the result is enumerated, and each
        // enumeration restarts numbering at 1 and draws new full values and ids from the managers.
        foreach (var device in devices)
        {
            var deviceName = $"PR_DEV{deviceNumber}";
            var deviceDescriptor = $"DESC_DEV{deviceNumber}";
            var nodeCatalog = NodeCatalogFactory.Create(deviceName, deviceDescriptor);
            // An interface name missing from the main family's interface list throws; a matching
            // entry with a null display name falls back to the raw interface name.
            var interfaceDisplayName = (_deviceDescriptionRepository.LoadMainDeviceFamily().DeviceInterfaces.FirstOrDefault(item => item.Name == device.InterfaceName) ?? throw new InvalidOperationException()).DisplayName ?? device.InterfaceName;

            // Создание узлов устройства в каталоге ведущей.
            IEnumerable<NodeByDeviceParameter> paramsNodes;
            // Only serial and Ethernet are accepted; any other interface type throws before a
            // catalog is yielded for this device.
            switch (device.InterfaceType)
            {
                case InterfaceType.RS485:
                    {
                        // Serial devices have no IP address, so null is passed in its place.
                        paramsNodes = _buildDeviceNodesForMasterContainerService.BuildNodesByDeviceParameters(deviceNumber, device.Address, null);
                        break;
                    }
                case InterfaceType.Ethernet:
                    {
                        paramsNodes = _buildDeviceNodesForMasterContainerService.BuildNodesByDeviceParameters(deviceNumber, device.Address, device.IpAddress);
                        break;
                    }
                default:
                    {
                        // Некорректные данные.
                        throw new InvalidOperationException();
                    }
            }

            // Each property node takes a new value from the full value manager, which keeps values
            // distinct across devices.
            var propertyNode = new PropertySection(new DescriptionItem("PROPERTY") { OpeningAttributes = deviceName }).SetFullValue(_fullValueManager.Generate()).PropertyNode;
            // The descriptor display name is the device name and interface display name in quotes,
            // e.g. "Relay1, RS-485".
            var descriptorNode = new DescriptorSection(new DescriptionItem("DESCRIPTOR") { OpeningAttributes = deviceDescriptor }, null).SetUniqueId(_idManager.GetNextId())
                .SetCurrentCultureDisplayName($"\"{device.Name}, {interfaceDisplayName}\"").DescriptorNode;
            yield return new NodeCatalogByDevice(device.UniqueId, nodeCatalog, paramsNodes, propertyNode, descriptorNode);
            // The increment runs only after the consumer asks for the next item, so a partial
            // enumeration leaves later numbers unused.
            deviceNumber++;
        }
    }
}
