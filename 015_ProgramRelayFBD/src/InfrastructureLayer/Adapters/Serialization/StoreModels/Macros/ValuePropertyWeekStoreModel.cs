/*
 * Stores a week property as the integer of its value under type tag 8.
 */
using System;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Elements;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Macros;

public class ValuePropertyWeekStoreModel : BaseMacroPropertyStoreModel
{
    public override int Discriminator => 8;
    public int Value { get; init; }

    internal static ValuePropertyWeekStoreModel From(ValuePropertyWeek property)
    {
        return new ValuePropertyWeekStoreModel() { Value = (int)property.Value };
    }

    /// <summary>
    /// The constructor receives the boxed ElementClockWeek.Week from Enum.ToObject rather than a
    /// cast value, and any integer converts without error.
    /// </summary>
    public ValuePropertyWeek CreateValuePropertyWeek()
    {
        return new ValuePropertyWeek(Enum.ToObject(typeof(ElementClockWeek.Week), Value));
    }
}
