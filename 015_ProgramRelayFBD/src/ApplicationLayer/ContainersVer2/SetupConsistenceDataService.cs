using System;
using System.Globalization;
using System.Linq;
using Jalmenex.DeviceContainersVer2;
using Jalmenex.DeviceContainersVer2.Entities;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.ContainersVer2;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2;

/// <summary>
/// Describes the additional files of the program in the consistency container, so that the device
/// can check that it holds the files the program was built with: one descriptor per file, named
/// after it, with the file's Modbus address as its register and the CRC of its data as its value.
/// </summary>
internal sealed class SetupConsistenceDataService : ISetupConsistenceData
{
    private readonly string _containerName;
    private readonly IContainerRepository _containerRepository;
    private readonly UniqueIdManager _idManager;

    public SetupConsistenceDataService(string containerName, IContainerRepository containerRepository, UniqueIdManager idManager)
    {
        _containerName = containerName ?? throw new ArgumentNullException(nameof(containerName));
        _containerRepository = containerRepository ?? throw new ArgumentNullException(nameof(containerRepository));
        _idManager = idManager ?? throw new ArgumentNullException(nameof(idManager));
    }

    public void SetupConsistenceData(IAdditionalFileRecordRepository filesRepository)
    {
        var container = _containerRepository.LoadContainerByName(_containerName) ?? throw new InvalidOperationException(_containerName);
        var descriptors = container.GetDescriptorsSections().SingleOrDefault() ?? throw new InvalidOperationException(_containerName);
        foreach (var record in filesRepository.GetAllRecords())
        {
            var crc = CheckSumCrc32.CheckSumStm32(record.Data, 0, record.Data.Length, uint.MaxValue);
            var descriptor = new DescriptorSection(new DescriptionItem("DESCRIPTOR") { OpeningAttributes = "DES_FILE_" + record.Name }, null)
                .SetUniqueId(_idManager.GetNextId())
                .SetCurrentCultureDisplayName("\"" + record.Name + "\"")
                .SetModbusRegister(record.ModbusAddress.ToString(CultureInfo.InvariantCulture))
                .SetDefaultValue(crc.ToString(CultureInfo.InvariantCulture));
            descriptors.Children.Add(descriptor.DescriptorNode);
        }

        _containerRepository.StoreContainer(container);
    }
}
