/*
 * Stores a scalar macro input as a name, an integer type and description text, and rebuilds it
 * with the type converted back to VariableType.
 */
using System;
using ProgramRelayFBD.DomainLayer.Entities.Elements;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Elements;
using VariableNames = Jalmenex.ProgrammableRelay.VariableType;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Macros;

public class MetaDataInputStoreModel : BaseMetaDataInputStoreModel
{
    /// <summary>
    /// Description.Value must be a string or null, because of the cast.
    /// </summary>
    internal static MetaDataInputStoreModel From(MacroMetaDataInput model)
    {
        return new MetaDataInputStoreModel()
        {
            Name = model.InputName,
            DataType = (int)model.InputType,
            Description = (string)model.Description.Value
        };
    }

    public MacroMetaDataInput CreateMetaDataInput() =>
        new(Name, (VariableNames)Enum.ToObject(typeof(VariableNames), DataType), Description);
}
