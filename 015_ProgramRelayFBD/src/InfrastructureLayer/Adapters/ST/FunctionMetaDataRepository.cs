/*
 * Keeps function metadata in memory as store models keyed by function unique id, converting domain
 * objects to store models on Store and back on Load. Two persistence paths share this dictionary.
 * A bulk path hands every model to an IMetaDataSerializer or replaces the dictionary from one. A
 * single-function path exports one stored model, plus extra element metadata, as indented JSON and
 * imports it back. An import overwrites any entry with the same id and then raises a
 * FunctionMetaDataAdded event.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Unicode;
using System.Threading.Tasks;
using DomainTemplates;
using ProgramRelayFBD.ApplicationLayer.ST.BoundaryObjects;
using ProgramRelayFBD.DomainLayer.ST;
using ProgramRelayFBD.DomainLayer.ST.Events;
using ProgramRelayFBD.DomainLayer.ST.MetaData;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.JsonConverters;
using ImageConverter = ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.JsonConverters.ImageConverter;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.ST;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.ST;
using FunctionMetaData = ProgramRelayFBD.DomainLayer.ST.MetaData.FunctionMetaData;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ST;

public class FunctionMetaDataRepository : IFunctionMetaDataRepository, IFunctionMetaDataSerializer
{
    private Dictionary<Guid, FunctionMetaDataStoreModel> _storeModels =
        new Dictionary<Guid, FunctionMetaDataStoreModel>();

    public void Store(FunctionMetaData metaData)
    {
        // The indexer replaces an existing entry with the same id instead of throwing, so storing
        // twice keeps only the latest snapshot.
        _storeModels[metaData.FunctionUniqueId] = FunctionMetaDataStoreModel.From(metaData);
    }

    public void Clear()
    {
        _storeModels.Clear();
    }

    public void RemoveByFunctionUId(Guid functionUId)
    {
        _storeModels.Remove(functionUId);
    }

    public FunctionMetaData? LoadByFunctionUId(Guid functionUId)
    {
        // Each load builds a new domain object from the stored model, and an unknown id yields
        // null instead of an exception.
        return _storeModels.TryGetValue(functionUId, out var model)
            ? model.CreateMetaData()
            : null;
    }

    public Task SerializeMetaDataToStream(Stream stream, Guid functionUniqueId,
        ExtensionProgramElementMetaData metaData)
    {
        // Export needs the function to have been stored first.
        if (_storeModels.TryGetValue(functionUniqueId, out var model) == false)
            throw new InvalidOperationException();

        return JsonSerializer.SerializeAsync(stream,
            new ExportedFunctionMetaDataStoreModel
            {
                MetaData = model,
                Screenshot = metaData.Screenshot,
                ModificationLabel = metaData.ModificationLabel,
                Name = metaData.Name,
                CreationDateTime = metaData.CreationDateTime,
                ModificationDateTime = metaData.ModificationDateTime,
                HasPassword = metaData.HasPassword,
                Tags = Array.Empty<string>(),
                InputVariableNames = metaData.InputVariableNames,
                InputVariableDisplayNames = metaData.InputVariableDisplayNames,
                InputVariableTypes = metaData.InputVariableTypes,
                InputArrayRanges = metaData.InputArrayRangesData
                    .Select(Translator.To)
                    .ToArray(),
                OutputName = metaData.OutputVariableNames.SingleOrDefault(),
                OutputDisplayName = metaData.OutputVariableDisplayNames.SingleOrDefault(),
                OutputType = metaData.OutputVariableTypes.SingleOrDefault(),
                OutputArrayRanges = metaData.OutputArrayRangesData.Any()
                    ? Translator.To(metaData.OutputArrayRangesData.Single())
                    : null,
            }, _options);
    }

    public async Task DeserializeFromStream(Stream stream)
    {
        // Rewinding reads the whole payload even if the caller left the position at the end, which
        // requires a seekable stream.
        stream.Seek(0, SeekOrigin.Begin);

        var model = await JsonSerializer
            .DeserializeAsync<ExportedFunctionMetaDataStoreModel>(stream, _options);

        var storeModel = model!;
        _storeModels[storeModel.MetaData.FunctionUniqueId] = storeModel.MetaData;

        // The event is raised after the dictionary update, so handlers that load by this id find
        // the new entry.
        await DomainEvents.RaiseWithDeferredCreationAsync(() => new FunctionMetaDataAdded(
            storeModel.ModificationLabel,
            storeModel.MetaData.FunctionUniqueId
        ));
    }

    public void Serialize(IMetaDataSerializer serializer)
    {
        serializer.Add(_storeModels.Values);
    }

    public void Deserialize(IMetaDataSerializer serializer)
    {
        // Replaces the whole dictionary, and ToDictionary throws ArgumentException if two models
        // share an id.
        _storeModels = serializer
            .Get<FunctionMetaDataStoreModel>()
            .ToDictionary(item => item.FunctionUniqueId);
    }

    /// <summary>
    /// Export and import share these options, so the converters match in both directions.
    /// </summary>
    private readonly JsonSerializerOptions _options = new()
    {
        WriteIndented = true,

        Encoder = JavaScriptEncoder.Create(new TextEncoderSettings(UnicodeRanges.All)),

        Converters =
        {
            new ImageConverter(),
            new ExportedFunctionMetaDataConverter()
        }
    };
}
