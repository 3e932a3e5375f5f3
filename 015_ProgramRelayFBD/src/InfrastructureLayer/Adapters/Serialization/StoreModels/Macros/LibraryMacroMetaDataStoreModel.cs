/*
 * Converts macro metadata to and from a stored form that keeps the preview image alongside the
 * shared component fields. From takes a snapshot of the domain object and sends each input and
 * output through MacroInputOutputTranslator, so array pins and plain pins keep their own concrete
 * store types. CreateMacroMetaData reverses this and decodes the binary-encoded dates with
 * DateTime.FromBinary.
 */
using System;
using System.Drawing;
using System.Linq;

using ProgramRelayFBD.DomainLayer.Entities.Elements;
using ProgramRelayFBD.DomainLayer.Macroes;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Macros;

public class LibraryMacroMetaDataStoreModel
{
    public ComponentMetaDataWithImageStoreModel ComponentMetaData { get; init; }

    public bool HasPassword { get; init; }

    public BaseMetaDataInputStoreModel[] MetaDataInputs { get; init; }

    public BaseMetaDataOutputStoreModel[] MetaDataOutputs { get; init; }

    internal static LibraryMacroMetaDataStoreModel From(MacroMetaData model) => new()
    {
        ComponentMetaData = ComponentMetaDataWithImageStoreModel.From(model.CreateSnapshot()),
        HasPassword = model.Password,
        MetaDataInputs = model.Inputs.Select(MacroInputOutputTranslator.To).ToArray(),
        MetaDataOutputs = model.Outputs.Select(MacroInputOutputTranslator.To).ToArray()
    };

    public MacroMetaData CreateMacroMetaData()
    {
        // Inputs and outputs are passed as deferred Select sequences. Translation therefore
        // happens when MacroMetaData enumerates them, and that is also when a
        // NotSupportedException for an unrecognised store type is raised.
        return new MacroMetaData(
            previewImage: ComponentMetaData.Image,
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
