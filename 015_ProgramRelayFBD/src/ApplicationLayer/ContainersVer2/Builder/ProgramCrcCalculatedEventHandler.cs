/*
 * Reacts to a calculated program CRC by writing the CRC, and a key derived from it, into the logic
 * container as default values of two parameters. Handle loads the logic container and the main
 * device family, which names the two parameter ids. The key value comes from the project key file,
 * or is uint.MaxValue when there is none, and is combined with the CRC by
 * CheckSumCrc32.CheckSumStm32. The container is stored back only when the CRC parameter was found
 * and updated.
 */
using System;
using DomainTemplates;
using Microsoft.Extensions.Options;
using Jalmenex.DeviceContainersVer2;
using Jalmenex.DeviceContainersVer2.Entities;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.ContainersVer2;
using Jalmenex.ProgrammableRelay.ContainersVer2.Events;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using ProgramRelayFBD.DomainLayer.Interfaces;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.Builder;

internal class ProgramCrcCalculatedEventHandler: IDomainEventHandler<ProgramCrcCalculatedEvent>
{
    private readonly IContainerRepository _containerRepo;
    private readonly IFindParameterDescriptorService _findParameterDescriptorService;
    private readonly IDeviceDescriptionRepository _deviceDescriptionRepo;    
    private readonly IProjectSettingsFacade _projectSettingsFacade;

    public ProgramCrcCalculatedEventHandler(IContainerRepository containerRepo, IFindParameterDescriptorService findParameterDescriptorService, IDeviceDescriptionRepository deviceDescriptionRepo, IProjectSettingsFacade projectSettingsFacade)
    {
        _containerRepo = containerRepo;
        _findParameterDescriptorService = findParameterDescriptorService;
        _deviceDescriptionRepo = deviceDescriptionRepo;
        _projectSettingsFacade = projectSettingsFacade;
    }

    public void Handle(ProgramCrcCalculatedEvent ev)
    {
        // A missing logic container throws rather than being skipped.
        var logicContainer = _containerRepo.LoadLogicContainer() ?? throw new InvalidOperationException();
        var controlMtrSystem = _deviceDescriptionRepo.LoadMainDeviceFamily();
        var encryptedCrc = EncryptProgramKey(GetProgramKeyValue(), ev.Crc);
        // With no main device family both ids are null, so both sections are null and Handle
        // returns below without storing anything.
        var programCryptKeySection = FindDescriptorSectionByParameterId(controlMtrSystem?.ProgramCryptKeyParameterId, logicContainer);
        var programCrcSection = FindDescriptorSectionByParameterId(controlMtrSystem?.ProgramCrcParameterId, logicContainer);
        // подразумевается, что если задать crc, то будет задан и ключ
        if (!UpdateValueByParameterId(ev.Crc.ToString(), programCrcSection))
        {
            return;
        }

        // The result of the key update is ignored, so a missing key section still lets the CRC be
        // stored.
        UpdateValueByParameterId(encryptedCrc.ToString(), programCryptKeySection);
        _containerRepo.StoreLogicContainer(logicContainer);
    }

    private uint GetProgramKeyValue()
    {
        if (!_projectSettingsFacade.HasProjectProgramKeyFile())
        {
            // Without a key file the key value is uint.MaxValue, so a key is still computed and
            // written.
            return uint.MaxValue;
        }

        return _projectSettingsFacade.GetProgramKeyValueFromFile();
    }

    private static uint EncryptProgramKey(uint keyValue, uint crc)
    {
        // The four bytes of the CRC, in the machine's byte order, are the checksum input, and the
        // key value is passed as the routine's last argument.
        var cryptSource = BitConverter.GetBytes(crc);
        return CheckSumCrc32.CheckSumStm32(cryptSource, 0, cryptSource.Length, keyValue);
    }

    private static bool UpdateValueByParameterId(string value, DescriptorSection descriptorSection)
    {
        // Null or empty values and missing sections report false instead of throwing; Handle uses
        // the CRC result to decide whether to store the container.
        if (descriptorSection == null || value == null || value == string.Empty)
        {
            return false;
        }

        descriptorSection.SetDefaultValue(value);
        return true;
    }

    private DescriptorSection FindDescriptorSectionByParameterId(string parameterId, ContainerDescriptor logicContainer)
    {
        // A null id skips the lookup and yields null, which UpdateValueByParameterId then treats
        // as not found.
        return parameterId == null ? null : _findParameterDescriptorService.FindByParameterId(parameterId, logicContainer.GetDescriptorsSections());
    }
}
