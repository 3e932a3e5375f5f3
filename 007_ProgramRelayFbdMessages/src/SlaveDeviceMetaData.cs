/*
 * Template metadata for a slave device: the template's Guid and a creation DateTime, both stored
 * as given.
 */
using System;

namespace ProgramRelayFbd.Messages
{
    public sealed class SlaveDeviceMetaData
    {
        public Guid DeviceTemplateId { get; }
        public DateTime CreationDateTime { get; }

        public SlaveDeviceMetaData(Guid deviceTemplateId, DateTime creationDateTime)
        {
            DeviceTemplateId = deviceTemplateId;
            CreationDateTime = creationDateTime;
        }
    }
}
