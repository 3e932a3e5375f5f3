/*
 * Stores a device template's id and its creation time, with the time kept as a nullable
 * DateTime.ToBinary value.
 */
using System;

using ProgramRelayFBD.DomainLayer.ContainersVer2.Master;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Master;

public class RemoteDeviceTemplateMetaDataStoreModel
{
    public Guid DeviceTemplateId { get; init; }

    public long? CreationDateTime { get; init; }


    internal static RemoteDeviceTemplateMetaDataStoreModel FromSnapshot(DeviceTemplateMetaDataSnapshot snapshot)
    {
        // default(DateTime) is stored as null and comes back as default, so an unset creation time
        // survives the round trip. Any other time is stored with ToBinary, which keeps its
        // DateTimeKind.
        return new RemoteDeviceTemplateMetaDataStoreModel()
        {
            CreationDateTime = snapshot.CreationDateTime == default
                ? null
                : snapshot.CreationDateTime.ToBinary(),
            DeviceTemplateId = snapshot.DeviceTemplateId
        };
    }

    public DeviceTemplateMetaDataSnapshot CreateSnapshot()
    {
        return new DeviceTemplateMetaDataSnapshot(
            DeviceTemplateId,
            CreationDateTime == null ? default : DateTime.FromBinary(CreationDateTime.Value));
    }
}
