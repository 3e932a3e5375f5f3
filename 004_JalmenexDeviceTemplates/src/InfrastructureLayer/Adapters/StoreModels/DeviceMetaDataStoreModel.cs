/*
 * The JSON shape of a device's metadata. Dates are stored as DateTime binary longs and variable
 * types as integers. From flattens a DeviceMetaDataSnapshot into this model, and
 * CreateDeviceMetaData rebuilds a snapshot for DeviceMetaData to wrap.
 */
using System;
using Jalmenex.DeviceTemplates.DomainLayer;
using Jalmenex.ExternalInterfaces;
using System.Linq;

namespace Jalmenex.DeviceTemplates.InfrastructureLayer.Adapters.StoreModels
{
    public sealed class DeviceMetaDataStoreModel
    {
        /// <summary>
        /// The null! initializers only silence nullable warnings. A JSON document that lacks these
        /// fields leaves them null.
        /// </summary>
        public string Name { get; init; } = null!;

        public Guid UniqueId { get; init; }

        public Guid ModificationId { get; init; }

        public string GroupName { get; init; } = null!;

        public string Author { get; init; } = null!;

        public string Description { get; init; } = null!;

        public string[] Tags { get; init; } = null!;

        /// <summary>
        /// Holds the output of DateTime.ToBinary, which keeps the DateTimeKind along with the
        /// ticks.
        /// </summary>
        public long ModificationDateTime { get; init; }

        /// <summary>
        /// Null means the creation date was default(DateTime). CreateDeviceMetaData maps null back
        /// to default.
        /// </summary>
        public long? CreationDateTime { get; init; }

        public VariableMetaDataStoreModel[] VariableMetaDataModels { get; init; } = null!;

        /// <summary>
        /// Tags and variables are copied into new arrays, so the model shares no collection with
        /// the snapshot.
        /// </summary>
        public static DeviceMetaDataStoreModel From(DeviceMetaDataSnapshot snapshot)
        {
            return new DeviceMetaDataStoreModel
            {
                Name = snapshot.ComponentMetaData.Name,
                UniqueId = snapshot.ComponentMetaData.UniqueId,
                Description = snapshot.ComponentMetaData.Description,
                Author = snapshot.ComponentMetaData.Author,
                CreationDateTime = snapshot.ComponentMetaData.CreationDateTime == default
                    ? null
                    : snapshot.ComponentMetaData.CreationDateTime.ToBinary(),
                GroupName = snapshot.ComponentMetaData.GroupName,
                ModificationDateTime = snapshot.ComponentMetaData.ModificationDateTime.ToBinary(),
                ModificationId = snapshot.ComponentMetaData.ModificationId,
                Tags = snapshot.ComponentMetaData.Tags.ToArray(),
                VariableMetaDataModels = snapshot.Variables.Select(VariableMetaDataStoreModel.From).ToArray()
            };
        }

        /// <summary>
        /// Reverses From: both dates go through DateTime.FromBinary, and a missing creation date
        /// becomes default(DateTime). The last ComponentMetaDataSnapshot argument is passed as
        /// null. The lazy variable sequence is turned into an array by the DeviceMetaDataSnapshot
        /// constructor.
        /// </summary>
        public DeviceMetaDataSnapshot CreateDeviceMetaData()
        {
            return new DeviceMetaDataSnapshot(
                new ComponentMetaDataSnapshot(
                    Name,
                    UniqueId,
                    ModificationId,
                    GroupName, 
                    Author,
                    Description,
                    Tags,
                    DateTime.FromBinary(ModificationDateTime),
                    DateTime.FromBinary(CreationDateTime ?? default),
                    null),
                VariableMetaDataModels.Select(item => item.CreateDeviceMetaDataVariable()));
        }
    }
}
