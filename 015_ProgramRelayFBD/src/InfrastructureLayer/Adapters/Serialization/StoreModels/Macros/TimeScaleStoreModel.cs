/*
 * Stores a TimeScale as its underlying integer under type tag 1.
 */
using System;
using ProgramRelayFBD.DomainLayer.Macroes;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Elements;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Macros;

public class TimeScaleStoreModel : BaseMacroPropertyStoreModel
{
    public override int Discriminator => 1;

    public int Value { get; init; }

    internal static TimeScaleStoreModel From(TimeScale value)
    {
        return new TimeScaleStoreModel()
        {
            Value = (int)value
        };
    }

    /// <summary>
    /// Enum.ToObject accepts any integer, so a stored number outside the enum comes back as an
    /// unnamed TimeScale instead of failing.
    /// </summary>
    public TimeScale CreateTimeScale()
    {
        return (TimeScale)Enum.ToObject(typeof(TimeScale), Value);
    }
}
