/*
 * Immutable pair of a template id and a creation time that converts to and from
 * DeviceTemplateMetaDataSnapshot by copying both values, so FromSnapshot(CreateSnapshot()) carries
 * the same two values.
 */
using System;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Master
{
    public sealed class DeviceTemplateMetaData
    {
        public Guid DeviceTemplateId { get; }
        public DateTime CreationDateTime { get; }

        public DeviceTemplateMetaData(Guid deviceTemplateId, DateTime creationDateTime)
        {
            DeviceTemplateId = deviceTemplateId;
            CreationDateTime = creationDateTime;
        }

        /// <summary>
        /// The snapshot must not be null; its two fields go to the constructor unchanged.
        /// </summary>
        public static DeviceTemplateMetaData FromSnapshot(DeviceTemplateMetaDataSnapshot snapshot)
        {
            return new DeviceTemplateMetaData(snapshot.DeviceTemplateId, snapshot.CreationDateTime);
        }

        public DeviceTemplateMetaDataSnapshot CreateSnapshot()
        {
            return new DeviceTemplateMetaDataSnapshot(DeviceTemplateId, CreationDateTime);
        }
    }
}
