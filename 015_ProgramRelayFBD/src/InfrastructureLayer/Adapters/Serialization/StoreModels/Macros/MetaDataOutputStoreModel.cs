/*
 * Stores a scalar macro output as a name, an integer type and description text, and converts it
 * back the same way as the input form.
 */
using System;
using ProgramRelayFBD.DomainLayer.Entities.Elements;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Elements;
using VariableNames = Jalmenex.ProgrammableRelay.VariableType;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Macros;

public class MetaDataOutputStoreModel : BaseMetaDataOutputStoreModel
{
    /// <summary>
    /// The cast requires Description.Value to be a string or null.
    /// </summary>
    internal static MetaDataOutputStoreModel From(MacroMetaDataOutput model)
    {
        return new MetaDataOutputStoreModel()
        {
            Name = model.OutputName, DataType = (int)model.OutputType, Description = (string)model.Description.Value
        };
    }

    public MacroMetaDataOutput CreateMetaDataOutput() =>
        new(Name, (VariableNames)Enum.ToObject(typeof(VariableNames), DataType), Description);
}
