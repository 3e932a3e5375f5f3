/*
 * Event reporting that the slave device with the given Guid was removed; the Guid is stored
 * unchecked.
 */
using System;
using CommandProcessor;

namespace ProgramRelayFbd.Messages.Events.Master
{
    public class SlaveDeviceRemovedEvent : Event
    {
        public Guid DeviceUniqueId { get; }

        public SlaveDeviceRemovedEvent(Guid deviceUniqueId)
        {
            DeviceUniqueId = deviceUniqueId;
        }
    }
}
