/*
 * Builds a TimeContainer for a device whose family is a ContainersVer2System. It finds the time
 * container's description by id and loads that container's detail descriptor file from the device
 * folder. It then flattens the description items and resolves four fixed parameter ids to Modbus
 * registers. Those registers go into the TimeContainer together with fixed register group
 * settings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Jalmenex.DeviceContainersVer2;
using Jalmenex.DeviceContainersVer2.Services;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.InfrastructureLayer.ContainersVer2
{
    public class TimeContainerFactory
    {
        private readonly IDescriptionItemRepository _descriptionItemRepository;
        /// <summary>
        /// This value is matched against each container description's Id, and with no match
        /// CreateTimeContainer throws with the TimeContainerDescriptionMissing resource text.
        /// </summary>
        private const int TimeContainerId = 30;
        /// <summary>
        /// These parameter ids are searched in the flattened descriptor items, and each yields one
        /// register passed to TimeContainer in the order read, write, time zone, trigger.
        /// </summary>
        private const string TimeReadParameterId = "223744";
        private const string TimeWriteParameterId = "222720";
        private const string TimeZoneParameterId = "222976";
        private const string TriggerParameterId = "223232";

        private readonly DeviceDescription _deviceDescription;
        private readonly FindDescriptorSectionService _searchService = new();

        public TimeContainerFactory(DeviceDescription description, IDescriptionItemRepository descriptionItemRepository)
        {
            _deviceDescription = description;
            _descriptionItemRepository = descriptionItemRepository;
        }

        public TimeContainer CreateTimeContainer()
        {
            if (_deviceDescription.DeviceFamily is not ContainersVer2System containersVer2System)
            {
                // ContainerDescriptions and BaseDirectory are read through the
                // ContainersVer2System pattern, so any other family fails here with the text
                // DeviceFamily as the message.
                throw new InvalidOperationException(nameof(_deviceDescription.DeviceFamily));
            }

            var timeContainerDescription = containersVer2System.ContainerDescriptions.FirstOrDefault(item => item.Id.Equals(TimeContainerId));

            if (timeContainerDescription == null)
            {
                throw new InvalidOperationException(Resources.TimeContainerDescriptionMissing);
            }

            var fileName = Path.Combine(JalmenexLogicFolderPath.JalmenexLogicBinDevicePath,
                containersVer2System.BaseDirectory, timeContainerDescription.DetailDescriptorFileName);

            // ToList materialises the flattened item tree once, so the four lookups below search
            // the same list instead of re-running any deferred enumeration.
            IEnumerable<DescriptionItem> items = _descriptionItemRepository.LoadFromTemplateIfExist(fileName).GetItemWithChildren().ToList();
            ushort timeReadRegister = GetModbusRegisterById(items, TimeReadParameterId);
            ushort timeWriteRegister = GetModbusRegisterById(items, TimeWriteParameterId);
            ushort timeZoneRegister = GetModbusRegisterById(items, TimeZoneParameterId);
            ushort triggerRegister = GetModbusRegisterById(items, TriggerParameterId);

            return new TimeContainer(timeReadRegister,
                timeWriteRegister,
                timeZoneRegister,
                triggerRegister,
                registerGroupValue: 4,
                registerGroupDuration: 4,
                registerGroupQuantity: 2);
        }

        private ushort GetModbusRegisterById(IEnumerable<DescriptionItem> items, string parameterId)
        {
            var parameter = _searchService.FindByParameterId(parameterId, items, null);

            // Convert.ToUInt16 throws OverflowException when the register value lies outside 0 to
            // 65535.
            return Convert.ToUInt16(parameter.GetModbusRegister());
        }
    }
}
