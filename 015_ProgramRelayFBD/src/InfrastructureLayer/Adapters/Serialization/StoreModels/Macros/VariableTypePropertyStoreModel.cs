/*
 * Stores a VariableType as its underlying integer under type tag 9.
 */
using System;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Elements;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Macros;

public class VariableTypePropertyStoreModel : BaseMacroPropertyStoreModel
{
    public override int Discriminator => 9;
    public int DataType { get; init; }

    internal static VariableTypePropertyStoreModel From(VariableType variableType)
    {
        return new VariableTypePropertyStoreModel()
        {
            DataType = (int)variableType
        };
    }

    /// <summary>
    /// Enum.ToObject does not check that DataType names a defined member, so an unknown number
    /// comes back as an unnamed VariableType.
    /// </summary>
    public VariableType CreateVariableType()
    {
        return (VariableType)Enum.ToObject(typeof(VariableType), DataType);
    }
}
