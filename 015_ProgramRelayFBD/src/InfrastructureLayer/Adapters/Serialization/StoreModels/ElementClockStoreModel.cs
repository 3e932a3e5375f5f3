/*
 * Converts an absolute-time timer between its snapshot and stored form, turning the on and off
 * DateTime values into 64-bit numbers with ToBinary and the use masks into plain integers, and
 * reversing both on restore.
 */
using System;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels;

/// <summary>
/// Данные таймера абсолютного времени. Время включения и выключения хранится через
/// DateTime.ToBinary, маски используемых полей даты - целыми числами.
/// </summary>
public class ElementClockStoreModel : BaseElementStoreModel
{
    public override int Discriminator => 27;
    public ElementBlockStoreModel ElementBlockModel { get; init; }
    public long TimeOn { get; init; }
    public long TimeOff { get; init; }
    public int TimeOnMask { get; init; }
    public int TimeOffMask { get; init; }

    internal static ElementClockStoreModel From(ElementClockSnapshot snapshot) =>
        new()
        {
            ElementBlockModel = ElementBlockStoreModel.From(snapshot.ElementBlockSnapshot),
            TimeOn = snapshot.TimeOn.ToBinary(),
            TimeOff = snapshot.TimeOff.ToBinary(),
            TimeOnMask = (int)snapshot.TimeOnMask,
            TimeOffMask = (int)snapshot.TimeOffMask
        };

    /// <summary>
    /// FromBinary restores the DateTimeKind saved by ToBinary; a Local value is saved as UTC and
    /// comes back in the current local time zone. Integer casts to UseMask are unchecked, so any
    /// stored combination returns unchanged.
    /// </summary>
    internal ElementClockSnapshot CreateElementSnapshot() =>
        new(ElementBlockModel.CreateElementSnapshot(), DateTime.FromBinary(TimeOn), DateTime.FromBinary(TimeOff),
            (ValuePropertyClock.UseMask)TimeOnMask, (ValuePropertyClock.UseMask)TimeOffMask);
}
