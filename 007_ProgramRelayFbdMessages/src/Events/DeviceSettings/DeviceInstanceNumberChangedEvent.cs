using System;
using CommandProcessor;

namespace ProgramRelayFbd.Messages.Events.DeviceSettings
{
    /// <summary>
    /// Событие. поменялся номер экземпляра устройства.
    /// </summary>
	public class DeviceInstanceNumberChangedEvent : Event
	{
        /// <summary>
        /// Номер экземпляра устройства.
        /// </summary>
        public int InstanceNumber { get; }
        /// <summary>
        /// Идентификатор экземпляра устройства.
        /// </summary>
        public Guid DeviceInstanceUId { get; }

        /// <summary>
        /// Neither the number nor the id is checked.
        /// </summary>
        public DeviceInstanceNumberChangedEvent(int instanceNumber, Guid deviceInstanceUId)
        {
            InstanceNumber = instanceNumber;
            DeviceInstanceUId = deviceInstanceUId;
        }
	}
}
