/*
 * Stores a date-time snapshot as a long plus a float correction, converting with DateTime.ToBinary
 * on the way in and DateTime.FromBinary on the way out.
 */
using System;
using ProgramRelayFBD.DomainLayer.SchemeModels;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.ProjectSettings;

public class DateTimeStoreModel : BaseProjectSettingStoreModel
{
    /// <summary>
    /// ToBinary packs both ticks and Kind into one long, so a UTC value comes back as UTC.
    /// </summary>
    public long DateTime { get; init; }

    public float Correction { get; init; }

    public override int Discriminator => 2;

    internal static DateTimeStoreModel From(DateTimeModelSnapshot snapshot)
    {
        return new DateTimeStoreModel
        {
            DateTime = snapshot.DateTime.ToBinary(),
            Correction = snapshot.Correction
        };
    }

    public DateTimeModelSnapshot CreateDateTimeSnapshot()
    {
        return new DateTimeModelSnapshot(System.DateTime.FromBinary(this.DateTime), this.Correction);
    }
}
