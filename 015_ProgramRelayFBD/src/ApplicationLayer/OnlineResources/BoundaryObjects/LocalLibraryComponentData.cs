/*
 * Maps a component's metadata to a small key object that identifies it in the local library.
 * Devices are keyed by unique id, macros by unique id plus modification id, and ST functions and
 * function blocks by modification label.
 */
using System;
using Jalmenex.DeviceTemplates.DomainLayer;
using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.DomainLayer.Macroes;
using ProgramRelayFBD.DomainLayer.OnlineResources.ST;

namespace ProgramRelayFBD.ApplicationLayer.OnlineResources.BoundaryObjects
{
    public abstract class LocalLibraryComponentData
    {
        public static LocalLibraryComponentData FromMetaData(ComponentMetaDataBase metaData)
        {
            // Matches on the runtime metadata type, and functions and function blocks map to the
            // same ST key type. Any other metadata type throws InvalidOperationException, which
            // RemoveComponentsService catches and reports as a removal error.
            return metaData switch
            {
                DeviceMetaData metadata => new DeviceComponentData(metadata.UniqueId),
                MacroMetaData metaDataBase => new MacroComponentData(metaDataBase.UniqueId, metaDataBase.ModificationId),
                FunctionBlockMetaData metaDataBase => new StComponentData(metaDataBase.ModificationLabel),
                FunctionMetaData metaDataBase => new StComponentData(metaDataBase.ModificationLabel),
                _ => throw new InvalidOperationException(nameof(metaData))
            };
        }
    }

    public class MacroComponentData : LocalLibraryComponentData
    {
        public Guid UniqueId { get; }
        public Guid ModificationId { get; }

        public MacroComponentData(Guid uniqueId, Guid modificationId)
        {
            UniqueId = uniqueId;
            ModificationId = modificationId;
        }
    }

    public class DeviceComponentData : LocalLibraryComponentData
    {
        public Guid UniqueId { get; }

        public DeviceComponentData(Guid uniqueId)
        {
            UniqueId = uniqueId;
        }
    }
}
