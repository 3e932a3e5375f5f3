/*
 * Stores an array-typed macro output in the same way as the input form. From wraps the element
 * type and ranges in an ArrayTypeStoreModel together with the name, type and description, and
 * CreateMetaDataOutput reverses this.
 */
using System;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.Entities.Elements;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Variables;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Macros;

public class MetaDataArrayOutputStoreModel : BaseMetaDataOutputStoreModel
{
    public ArrayTypeStoreModel ArrayType { get; set; }

    /// <summary>
    /// Description.Value must be a string or null, because the cast throws on any other type.
    /// </summary>
    internal static MetaDataArrayOutputStoreModel From(MacroMetaDataArrayOutput model)
    {
        return new MetaDataArrayOutputStoreModel()
        {
            ArrayType = ArrayTypeStoreModel.From(new ArrayType(model.ElementType, model.Ranges)),
            Name = model.OutputName,
            DataType = (int)model.OutputType,
            Description = (string)model.Description.Value
        };
    }

    internal MacroMetaDataArrayOutput CreateMetaDataOutput()
    {
        // Both type integers go back through Enum.ToObject, which does not reject undefined
        // values.
        return new MacroMetaDataArrayOutput(
            (VariableType)Enum.ToObject(typeof(VariableType), ArrayType.ElementType),
            ArrayType.CreateArrayType()
                .Ranges,
            Name,
            (VariableType)Enum.ToObject(typeof(VariableType), DataType),
            Description);
    }
}
