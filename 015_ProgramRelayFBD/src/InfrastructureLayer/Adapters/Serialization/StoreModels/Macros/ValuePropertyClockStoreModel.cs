/*
 * Stores a clock property as a binary date, an integer mask and a flag that says whether the mask
 * is used.
 */
using System;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Elements;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Macros;

public class ValuePropertyClockStoreModel : BaseMacroPropertyStoreModel
{
    public override int Discriminator => 7;


    /// <summary>
    /// Filled with DateTime.ToBinary, which keeps the DateTime Kind, and read back with
    /// DateTime.FromBinary.
    /// </summary>
    public long Date { get; init; }

    public int Mask { get; init; }

    public bool UsingMask { get; init; }

    internal static ValuePropertyClockStoreModel From(ValuePropertyClock property)
    {
        return new ValuePropertyClockStoreModel()
        {
            Date = property.Date.ToBinary(), Mask = (int)property.Mask, UsingMask = property.UsingMask,
        };
    }

    public ValuePropertyClock CreateValuePropertyClock()
    {
        // Mask is assigned in the object initializer, so it is applied after the constructor has
        // run.
        return new(DateTime.FromBinary(Date), UsingMask)
        {
            Mask = (ValuePropertyClock.UseMask)Enum.ToObject(typeof(ValuePropertyClock.UseMask), Mask)
        };
    }
}
