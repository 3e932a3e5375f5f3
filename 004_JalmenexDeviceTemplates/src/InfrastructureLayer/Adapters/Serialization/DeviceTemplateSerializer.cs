/*
 * Keeps a list of device store models and converts between them and the zip form of a template
 * file. Deserialize clears the list and refills it from raw buffers: the template entry becomes a
 * DeviceTemplateStoreModel, and the metadata entry is read through DeviceMetaDataReader. Add
 * appends a model and LoadAll exposes the list. Serialize writes only the first model, as indented
 * JSON, into a zip with two entries. Because the list is shared state, what Serialize writes
 * depends on the earlier Add and Deserialize calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using Jalmenex.DeviceTemplates.DomainLayer;
using Jalmenex.DeviceTemplates.InfrastructureLayer.Adapters.StoreModels;
using Jalmenex.ExternalInterfaces;

namespace Jalmenex.DeviceTemplates.InfrastructureLayer.Adapters.Serialization
{
    public class DeviceTemplateSerializer : IDeviceTemplateSerializer
    {
        private readonly List<DeviceStoreModel> _storeModels = new();
        private readonly JsonSerializerOptions _serializerOptions = new()
            { WriteIndented = true };

        private readonly DeviceMetaDataReader _metaDataReader = new();
        
        public IReadOnlyCollection<byte> Serialize()
        {
            // With an empty list, First throws InvalidOperationException itself. Only this one
            // model is written, however many are held.
            var storeModel = _storeModels.First() ?? throw new InvalidOperationException();

            var template = JsonSerializer.Serialize(storeModel.Template, _serializerOptions);
            var metaData = JsonSerializer.Serialize(storeModel.MetaData, _serializerOptions);
            
            using var memoryStreamTemplate = new MemoryStream(Encoding.UTF8.GetBytes(template));
            using var memoryStreamMetaData = new MemoryStream(Encoding.UTF8.GetBytes(metaData));
            // The entry names come from DeviceTemplateFile, so readers can look up each section by
            // name.
            var zipBuilder = new ZipEntryBuilder()
                .AddEntry(DeviceTemplateFile.TemplateSectionName, memoryStreamTemplate)
                .AddEntry(DeviceTemplateFile.MetaDataSectionName, memoryStreamMetaData);
            
            return Zipper.Compress(zipBuilder.GetResult());
        }

        public void Deserialize(IReadOnlyCollection<byte[]> deviceTemplatesData)
        {
            _storeModels.Clear();
            foreach (var buff in deviceTemplatesData)
            {
                using var memoryStream = new MemoryStream(buff);
                using var outMemoryStream = new MemoryStream();
                Zipper.Decompress(memoryStream, outMemoryStream, DeviceTemplateFile.TemplateSectionName);
            
                using var streamReader = new StreamReader(outMemoryStream);
                var storeModel = JsonSerializer.Deserialize<DeviceTemplateStoreModel>(streamReader.ReadToEnd()) ??
                                 throw new InvalidOperationException();
                // The same buffer stream is passed on so the metadata entry is unpacked from that
                // same zip.
                _storeModels.Add(new DeviceStoreModel(storeModel, _metaDataReader.ReadStoreModel(memoryStream)));
            }
        }

        public void Add(DeviceStoreModel storeModel)
        {
            _storeModels.Add(storeModel);
        }

        /// <summary>
        /// Returns the live list, not a copy, so a later Deserialize or Add changes what the caller
        /// already holds.
        /// </summary>
        public IEnumerable<DeviceStoreModel> LoadAll()
        {
            return _storeModels;
        }
    }
}
