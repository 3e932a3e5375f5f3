/*
 * Keeps function block metadata in memory as store models keyed by each block's unique id, and
 * moves it in and out by two routes. Store, Load, Remove and Clear work on that dictionary
 * directly. SerializeToStream combines one stored model with caller-supplied export details and
 * writes them as JSON. DeserializeFromStream reads such an export back, puts its model under its
 * id and raises an added event. Serialize and Deserialize hand the whole set of models to a shared
 * serializer, and Deserialize replaces the dictionary outright.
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
using FunctionBlockMetaData = ProgramRelayFBD.DomainLayer.ST.MetaData.FunctionBlockMetaData;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ST
{
    public sealed class FunctionBlockMetaDataRepository : IFunctionBlockMetaDataRepository, IFunctionBlockMetaDataSerializer
    {
        /// <summary>
        /// Not readonly because Deserialize swaps in a new dictionary; it holds at most one model
        /// per unique id.
        /// </summary>
        private Dictionary<Guid, FunctionBlockMetaDataStoreModel> _storeModels = new();
        private readonly JsonSerializerOptions _options = new()
        {
            WriteIndented = true,
            Encoder = JavaScriptEncoder.Create(new TextEncoderSettings(UnicodeRanges.All)),
            Converters =
            {
                new ImageConverter(),
                new ExportedFunctionBlockMetaDataConverter()
            }
        };
        
        public void Store(FunctionBlockMetaData metaData)
        {
            // Indexer assignment overwrites an existing entry with the same id rather than
            // throwing, as Add would.
            _storeModels[metaData.FunctionBlockUniqueId] = FunctionBlockMetaDataStoreModel.From(metaData);
        }

        public void Clear()
        {
            _storeModels.Clear();
        }

        public void RemoveByFunctionBlockUId(Guid functionBlockUId)
        {
            // Removing an id that is not present does nothing.
            _storeModels.Remove(functionBlockUId);
        }

        public FunctionBlockMetaData? LoadByFunctionBlockUId(Guid functionBlockUId)
        {
            // A new domain object is built from the stored model on every call; an unknown id
            // yields null.
            return _storeModels.TryGetValue(functionBlockUId, out var storeModel) ? storeModel.CreateMetaData() : null;
        }

        public Task SerializeToStream(Stream stream, Guid functionBlockUId, ExtensionProgramElementMetaData metaData)
        {
            // Export needs the block to be stored already; an unknown id throws before anything is
            // written to the stream.
            if (!_storeModels.TryGetValue(functionBlockUId, out var storeModel))
                throw new InvalidOperationException();
            
            var exportedFunctionBlockStoreModel = new ExportedFunctionBlockMetaDataStoreModel()
            {
                MetaData = storeModel,
                Screenshot = metaData.Screenshot,
                ModificationLabel = metaData.ModificationLabel,
                HasPassword = metaData.HasPassword,
                
                Tags = Array.Empty<string>(),
                
                Name = metaData.Name,
                CreationDateTime = metaData.CreationDateTime,
                ModificationDateTime = metaData.ModificationDateTime,

                InputVariableNames = metaData.InputVariableNames,
                InputVariableDisplayNames = metaData.InputVariableDisplayNames,
                InputVariableTypes = metaData.InputVariableTypes,
                InputArrayRanges = metaData.InputArrayRangesData.Select(Translator.To).ToArray(),
                
                OutputVariableNames = metaData.OutputVariableNames,
                OutputVariableDisplayNames = metaData.OutputVariableDisplayNames,
                OutputVariableTypes = metaData.OutputVariableTypes,
                OutputArrayRanges = metaData.OutputArrayRangesData.Select(Translator.To).ToArray(),
            };

            return JsonSerializer.SerializeAsync(
                stream,
                exportedFunctionBlockStoreModel,
                _options);
        }

        public async Task DeserializeFromStream(Stream stream)
        {
            // A non-seekable stream is read from its current position instead.
            if (stream.CanSeek)
                stream.Seek(0, SeekOrigin.Begin);
            
            var metaDataStoreModel = await JsonSerializer.DeserializeAsync<ExportedFunctionBlockMetaDataStoreModel>(
                    stream,
                    _options);

            var storeModel = metaDataStoreModel!;
            // The imported model replaces any stored model with the same id, just as Store does.
            _storeModels[storeModel.MetaData.FunctionBlockUniqueId] = storeModel.MetaData;
            
            // The event is raised after the entry is in the dictionary, so a handler that loads by
            // this id finds it.
            await DomainEvents.RaiseWithDeferredCreationAsync<FunctionBlockMetaDataAdded>(
                () => new FunctionBlockMetaDataAdded(storeModel.ModificationLabel, storeModel.MetaData.FunctionBlockUniqueId));
        }

        public void Serialize(IMetaDataSerializer serializer)
        {
            serializer.Add(_storeModels.Values);
        }

        public void Deserialize(IMetaDataSerializer serializer)
        {
            // If the data holds duplicate ids, ToDictionary throws before the assignment, so the
            // previous dictionary stays in place.
            _storeModels = serializer
                .Get<FunctionBlockMetaDataStoreModel>()
                .ToDictionary(item => item.FunctionBlockUniqueId);
        }
    }
}
