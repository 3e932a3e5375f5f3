/*
 * Immutable carrier of a template id and a creation time, produced and consumed by
 * DeviceTemplateMetaData's snapshot methods, with no validation.
 */
using System;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Master
{
    public sealed class DeviceTemplateMetaDataSnapshot
    {
        public Guid DeviceTemplateId { get; }
        public DateTime CreationDateTime { get; }

        public DeviceTemplateMetaDataSnapshot(Guid deviceTemplateId, DateTime creationDateTime)
        {
            DeviceTemplateId = deviceTemplateId;
            CreationDateTime = creationDateTime;
        }
    }
}
