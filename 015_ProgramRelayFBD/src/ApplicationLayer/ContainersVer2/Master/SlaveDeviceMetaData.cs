/*
 * Immutable pair of a device template id and its creation time, copied from the domain
 * DeviceTemplateMetaData.
 */
using ProgramRelayFBD.DomainLayer.ContainersVer2.Master;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.Master;

public sealed class SlaveDeviceMetaData
{
    public Guid DeviceTemplateId { get; }

    public DateTime CreationDateTime { get; }

    public SlaveDeviceMetaData(Guid deviceTemplateId, DateTime creationDateTime)
    {
        DeviceTemplateId = deviceTemplateId;
        CreationDateTime = creationDateTime;
    }

    /// <summary>
    /// Copies the two values field for field, with no conversion.
    /// </summary>
    internal static SlaveDeviceMetaData FromModel(DeviceTemplateMetaData model)
    {
        SlaveDeviceMetaData metaData = new(model.DeviceTemplateId, model.CreationDateTime);

        return metaData;
    }
}
