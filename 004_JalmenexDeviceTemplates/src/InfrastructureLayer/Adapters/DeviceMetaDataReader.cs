/*
 * Reads device metadata, either from a zipped template or from raw JSON, as one link in a chain of
 * IMetaDataReader handlers. A request for any other component type goes to the next reader, and
 * InvalidOperationException is thrown when there is none. A device request is decoded into
 * DeviceMetaDataStoreModel with System.Text.Json, then wrapped as DeviceMetaData through a
 * snapshot. ReadStoreModel gives the serializer the raw store model without building domain
 * objects.
 */
using System;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;
using Jalmenex.DeviceTemplates.DomainLayer;
using Jalmenex.DeviceTemplates.InfrastructureLayer.Adapters.StoreModels;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.General;

namespace Jalmenex.DeviceTemplates.InfrastructureLayer.Adapters
{
    public sealed class DeviceMetaDataReader : IMetaDataReader
    {
        private readonly IMetaDataReader? _next;

        public DeviceMetaDataReader(IMetaDataReader? next = null)
        {
            _next = next;
        }
            
        public async Task<ComponentMetaDataBase> ReadFromZipStreamAsync(Stream stream, ComponentTypesEnum componentType)
        {            
            if (componentType != ComponentTypesEnum.Device)
            {
                return await (_next?.ReadFromZipStreamAsync(stream, componentType) ?? throw new InvalidOperationException());
            }

            using var metaDataStream = new MemoryStream();
            // Only the metadata entry is unpacked. Task.Run moves the synchronous unzip off the
            // caller's thread.
            await Task.Run(() => Zipper.Decompress(stream, metaDataStream, DeviceTemplateFile.MetaDataSectionName));
            return await Deserialize(metaDataStream);
        }

        public async Task<ComponentMetaDataBase> ReadFromStreamAsync(Stream stream, ComponentTypesEnum componentType)
        {
            if (componentType != ComponentTypesEnum.Device)
            {
                return await (_next?.ReadFromStreamAsync(stream, componentType) ?? throw new InvalidOperationException());
            }

            // A seekable stream is rewound so it is parsed from the start. A non-seekable stream
            // is read from its current position.
            if (stream.CanSeek)
            {
                stream.Seek(0, SeekOrigin.Begin);
            }

            return await Deserialize(stream);
        }

        private static async Task<ComponentMetaDataBase> Deserialize(Stream stream)
        {
            // A JSON literal null deserializes to null and is turned into
            // InvalidOperationException here.
            var storeModel = await JsonSerializer.DeserializeAsync<DeviceMetaDataStoreModel>(stream)
                ?? throw new InvalidOperationException();
            return new DeviceMetaData(storeModel.CreateDeviceMetaData());
        }
            
        /// <summary>
        /// A synchronous variant used by DeviceTemplateSerializer.Deserialize. It unpacks the
        /// metadata entry from the same zip stream that the template entry came from.
        /// </summary>
        internal  DeviceMetaDataStoreModel ReadStoreModel(Stream stream)
        {
            using var tempStream = new MemoryStream();
            Zipper.Decompress(stream, tempStream,DeviceTemplateFile.MetaDataSectionName);
            using var streamReader = new StreamReader(tempStream);
            return JsonSerializer.Deserialize<DeviceMetaDataStoreModel>(streamReader.ReadToEnd()) ??
                   throw new InvalidOperationException();
        }
    }
}
