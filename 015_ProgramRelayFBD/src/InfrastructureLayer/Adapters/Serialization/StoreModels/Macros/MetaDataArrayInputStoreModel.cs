/*
 * Stores an array-typed macro input. From packs the element type and ranges into an
 * ArrayTypeStoreModel beside the base name, type and description, and CreateMetaDataInput unpacks
 * them again.
 */
using System;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.Entities.Elements;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Variables;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Macros;

public class MetaDataArrayInputStoreModel : BaseMetaDataInputStoreModel
{
    public ArrayTypeStoreModel ArrayType { get; set; }

    /// <summary>
    /// The Description value is cast to string, so a non-string value throws InvalidCastException
    /// and a null value gives null.
    /// </summary>
    internal static MetaDataArrayInputStoreModel From(MacroMetaDataArrayInput model)
    {
        return new MetaDataArrayInputStoreModel()
        {
            ArrayType = ArrayTypeStoreModel.From(new ArrayType(model.ElementType, model.Ranges)),
            Name = model.InputName,
            DataType = (int)model.InputType,
            Description = (string)model.Description.Value
        };
    }

    public MacroMetaDataArrayInput CreateMetaDataInput()
    {
        // The ranges are recovered by rebuilding an ArrayType from the store model, not read
        // directly.
        return new MacroMetaDataArrayInput(
            (VariableType)Enum.ToObject(typeof(VariableType), ArrayType.ElementType),
            ArrayType.CreateArrayType()
                .Ranges,
            Name,
            (VariableType)Enum.ToObject(typeof(VariableType), DataType),
            Description);
    }
}
