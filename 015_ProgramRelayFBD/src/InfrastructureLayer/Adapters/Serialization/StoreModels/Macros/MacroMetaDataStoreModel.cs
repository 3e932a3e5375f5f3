/*
 * Does the same round trip as the library macro metadata model, but without an image. From maps a
 * snapshot's component fields and sends each input and output through MacroInputOutputTranslator.
 * CreateMacroMetaData rebuilds the domain object from those fields.
 */
using System;
using System.Linq;

using ProgramRelayFBD.DomainLayer.Macroes;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Macros;

public class MacroMetaDataStoreModel
{
    public ComponentMetaDataStoreModel ComponentMetaData { get; init; }

    public bool HasPassword { get; init; }

    public BaseMetaDataInputStoreModel[] MetaDataInputs { get; init; }

    public BaseMetaDataOutputStoreModel[] MetaDataOutputs { get; init; }

    internal static MacroMetaDataStoreModel From(MacroMetaData model) => new()
    {
        ComponentMetaData = ComponentMetaDataStoreModel.From(model.CreateSnapshot()),
        HasPassword = model.Password,
        MetaDataInputs = model.Inputs.Select(MacroInputOutputTranslator.To).ToArray(),
        MetaDataOutputs = model.Outputs.Select(MacroInputOutputTranslator.To).ToArray()
    };

    public MacroMetaData CreateMacroMetaData()
    {
        // No image is stored, so the rebuilt preview is null. Dates are decoded with
        // DateTime.FromBinary, which expects the 64-bit form that DateTime.ToBinary produces.
        return new MacroMetaData(
            previewImage: null,
            tags: ComponentMetaData.Tags,
            creationDateTime: DateTime.FromBinary(ComponentMetaData.CreationDateTime),
            modificationDateTime: DateTime.FromBinary(ComponentMetaData.ModificationDateTime),
            inputs: MetaDataInputs.Select(MacroInputOutputTranslator.From),
            outputs: MetaDataOutputs.Select(MacroInputOutputTranslator.From))
        {
            Author = ComponentMetaData.Author,
            CreationDateTime = DateTime.FromBinary(ComponentMetaData.CreationDateTime),
            Description = ComponentMetaData.Description,
            GroupName = ComponentMetaData.GroupName,
            ModificationId = ComponentMetaData.ModificationId,
            Name = ComponentMetaData.Name,
            UniqueId = ComponentMetaData.UniqueId,
            Password = HasPassword
        };
    }
}
