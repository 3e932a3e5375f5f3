/*
 * Stores a scale property as three floats (value, minimum and maximum) and rebuilds it from them.
 */
using System;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Elements;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Macros;

public class ValuePropertyScaleStoreModel : BaseMacroPropertyStoreModel
{
    public override int Discriminator => 2;
    public float Value { get; init; }

    public float Minimum { get; init; }

    public float Maximum { get; init; }

    /// <summary>
    /// Each number goes through Convert.ToSingle, so wider numbers are narrowed to the nearest
    /// float. For example, the double 0.1 is stored as roughly 0.1000000015, so a round trip may
    /// not restore the exact original.
    /// </summary>
    internal static ValuePropertyScaleStoreModel From(ValuePropertyScale property)
    {
        return new ValuePropertyScaleStoreModel()
        {
            Value = Convert.ToSingle(property.Value),
            Minimum = Convert.ToSingle(property.MinValue),
            Maximum = Convert.ToSingle(property.MaxValue)
        };
    }

    public ValuePropertyScale CreateValuePropertyScale()
    {
        return new(Value, Minimum, Maximum);
    }
}
