/*
 * Converts component metadata between ComponentMetaDataSnapshot and a store form. Dates are held
 * as long values from DateTime.ToBinary and are rebuilt with DateTime.FromBinary, so the round
 * trip keeps the DateTimeKind. From goes from snapshot to store model, and CreateSnapshot goes
 * back. The derived class adds the image, which the base form drops.
 */
using Jalmenex.ExternalInterfaces;
using System;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels;

using System.Drawing;

public class ComponentMetaDataStoreModel
{
    public string Name { get; init; }
    public Guid UniqueId { get; init; }
    public Guid ModificationId { get; init; }
    public string GroupName { get; init; }
    public string Author { get; init; }
    public string Description { get; init; }
    public string[] Tags { get; init; }
    /// <summary>
    /// Holds DateTime.ToBinary output, which packs the ticks with the DateTimeKind. It is not a
    /// plain tick count, so it must be read back with DateTime.FromBinary.
    /// </summary>
    public long ModificationDateTime { get; init; }
    public long CreationDateTime { get; init; }

    /// <summary>
    /// Copies the snapshot fields and turns Tags into an array with ToArray. The image is not
    /// taken, so a base store model never holds one.
    /// </summary>
    internal static ComponentMetaDataStoreModel From(ComponentMetaDataSnapshot m) =>
        new()
        {
            Name = m.Name,
            UniqueId = m.UniqueId,
            Description = m.Description,
            Author = m.Author,
            CreationDateTime = m.CreationDateTime.ToBinary(),
            GroupName = m.GroupName,
            ModificationDateTime = m.ModificationDateTime.ToBinary(),
            ModificationId = m.ModificationId,
            Tags = m.Tags.ToArray(),
        };

    /// <summary>
    /// Passes null as the last constructor argument, where the derived class passes its Image, so
    /// snapshots made here carry no image.
    /// </summary>
    public ComponentMetaDataSnapshot CreateSnapshot() =>
        new (
            Name,
            UniqueId,
            ModificationId,
            GroupName,
            Author,
            Description,
            Tags,
            DateTime.FromBinary(ModificationDateTime),
            DateTime.FromBinary(CreationDateTime),
            null);
}

public class ComponentMetaDataWithImageStoreModel: ComponentMetaDataStoreModel
{
    public Image Image { get; init; }

    /// <summary>
    /// Repeats every assignment of the base From and adds Image. A property added to the base From
    /// must be added here too, or it will not be stored.
    /// </summary>
    internal static ComponentMetaDataWithImageStoreModel From(ComponentMetaDataSnapshot m) =>
        new()
        {
            Name = m.Name,
            UniqueId = m.UniqueId,
            Description = m.Description,
            Author = m.Author,
            CreationDateTime = m.CreationDateTime.ToBinary(),
            GroupName = m.GroupName,
            ModificationDateTime = m.ModificationDateTime.ToBinary(),
            ModificationId = m.ModificationId,
            Tags = m.Tags.ToArray(),
            Image = m.Image,
        };

    /// <summary>
    /// Declared with new, so it hides the base method and does not override it. A call through a
    /// ComponentMetaDataStoreModel-typed reference runs the base version and gets a null image even
    /// when this object holds one.
    /// </summary>
    public new ComponentMetaDataSnapshot CreateSnapshot() =>
        new(
            Name,
            UniqueId,
            ModificationId,
            GroupName,
            Author,
            Description,
            Tags,
            DateTime.FromBinary(ModificationDateTime),
            DateTime.FromBinary(CreationDateTime),
            Image);
}
