/*
 * Reads component metadata for the AdditionalFunctions type and hands every other type to an
 * optional next reader in a chain. With no next reader, those other types throw
 * InvalidOperationException. Zip input first has its "MetaData" entry decompressed into memory,
 * while plain input is rewound when seekable. Both paths end in Deserialize. It reads the JSON
 * into a store model and wraps that model's snapshot in ExternalComponentMetaData tagged with the
 * requested type.
 */
using System;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.General;
using ProgramRelayFBD.DomainLayer.OnlineResources.ExternalComponents;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.JsonConverters;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ExternalComponents
{
    public class ExternalComponentMetaDataReader : IMetaDataReader
    {
        /// <summary>
        /// Null makes this reader the end of the chain, so any type other than AdditionalFunctions
        /// then fails instead of being delegated.
        /// </summary>
        private readonly IMetaDataReader? _next;
        private readonly JsonSerializerOptions _options;

        public ExternalComponentMetaDataReader(IMetaDataReader? next = null)
        {
            _next = next;
            // The options, with the image converter, are built once here and reused by every
            // Deserialize call.
            _options = new JsonSerializerOptions() { Converters = { new Adapters.Serialization.JsonConverters.ImageConverter() } };
        }

        public async Task<ComponentMetaDataBase> ReadFromZipStreamAsync(Stream stream, ComponentTypesEnum componentType)
        {
            if (componentType != ComponentTypesEnum.AdditionalFunctions)
                return _next != null ? await _next.ReadFromZipStreamAsync(stream, componentType) : throw new InvalidOperationException();

            return await ReadFromZipAsync(stream, componentType);
        }

        public async Task<ComponentMetaDataBase> ReadFromStreamAsync(Stream stream, ComponentTypesEnum componentType)
        {
            if (componentType != ComponentTypesEnum.AdditionalFunctions)
                return _next != null ? await _next.ReadFromStreamAsync(stream, componentType) : throw new InvalidOperationException();

            // Rewinding makes deserialization start at the beginning even if the stream was read
            // or written before; a non-seekable stream is read from its current position.
            if (stream.CanSeek)
                stream.Seek(0, SeekOrigin.Begin);

            return await Deserialize(stream, componentType);
        }

        private async Task<ComponentMetaDataBase> ReadFromZipAsync(Stream stream, ComponentTypesEnum componentType)
		{
			using var metaDataStream = new MemoryStream();
			// Decompression runs on a thread-pool thread through Task.Run, so the caller's thread
			// is not blocked while the entry is extracted into memory.
			await Task.Run(() => Zipper.Decompress(stream, metaDataStream, "MetaData"));
			return await Deserialize(metaDataStream, componentType);
		}

		private async Task<ComponentMetaDataBase> Deserialize(Stream metaDataStream, ComponentTypesEnum componentType)
		{
			// A JSON document whose root is the literal null yields null here and is turned into
			// an InvalidOperationException rather than a null result.
			var storeModel = await JsonSerializer.DeserializeAsync<ComponentMetaDataWithImageStoreModel>(metaDataStream, _options) ?? throw new InvalidOperationException();
			return new ExternalComponentMetaData(storeModel.CreateSnapshot(), componentType);
		}
	}
}
