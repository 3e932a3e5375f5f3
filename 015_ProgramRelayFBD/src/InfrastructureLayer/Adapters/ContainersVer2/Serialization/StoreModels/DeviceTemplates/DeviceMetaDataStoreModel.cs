/*
 * Maps device template metadata to a flat store model and back. From copies each field, turns both
 * dates into long values with DateTime.ToBinary, and converts each variable through
 * VariableMetaDataStoreModel.From. CreateDeviceMetaData reverses every step: it passes the rebuilt
 * variables to the DeviceMetaData constructor and sets the remaining fields by initializer.
 */
using Jalmenex.DeviceTemplates.DomainLayer;
using System;
using System.Linq;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization.StoreModels.DeviceTemplates;

internal sealed class DeviceMetaDataStoreModel
{
    public string Name { get; init; }
    public Guid UniqueId { get; init; }
    public Guid ModificationId { get; init; }
    public string GroupName { get; init; }
    public string Author { get; init; }
    public string Description { get; init; }
    public string[] Tags { get; init; }
    /// <summary>
    /// Holds the DateTime.ToBinary value, which packs both ticks and Kind; FromBinary restores a
    /// Local value in the time zone of the machine that reads it.
    /// </summary>
    public long ModificationDateTime { get; init; }
    public long CreationDateTime { get; init; }
    public VariableMetaDataStoreModel[] VariableMetaDataModels { get; init; }

    internal static DeviceMetaDataStoreModel From(DeviceMetaData metaData)
    {
        return new DeviceMetaDataStoreModel
        {
            Name = metaData.Name,
            UniqueId = metaData.UniqueId,
            Description = metaData.Description,
            Author = metaData.Author,
            CreationDateTime = metaData.CreationDateTime.ToBinary(),
            GroupName = metaData.GroupName,
            ModificationDateTime = metaData.ModificationDateTime.ToBinary(),
            ModificationId = metaData.ModificationId,
            Tags = metaData.Tags.ToArray(),
            VariableMetaDataModels = metaData.Variables.Select(VariableMetaDataStoreModel.From).ToArray()
        };
    }

    public DeviceMetaData CreateDeviceMetaData()
    {
        return new DeviceMetaData(VariableMetaDataModels.Select(item => item.CreateDeviceMetaDataVariable()))
        {
            Name = Name,
            UniqueId = UniqueId,
            Description = Description,
            Author = Author,
            CreationDateTime = DateTime.FromBinary(CreationDateTime),
            GroupName = GroupName,
            ModificationDateTime = DateTime.FromBinary(ModificationDateTime),
            ModificationId = ModificationId,
            Tags = Tags.ToList()
        };
    }
}
