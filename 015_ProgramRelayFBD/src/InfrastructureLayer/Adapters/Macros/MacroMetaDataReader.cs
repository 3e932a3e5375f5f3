/*
 * Reads macro metadata, either as raw JSON from a stream or from the "MetaData" entry of a zip
 * archive, and turns the deserialized store model into domain metadata. The reader forms a chain:
 * a request for any component type other than MacroDetection goes to the optional next reader, and
 * throws when there is none. Both read methods end in the shared Deserialize step, which uses
 * options that carry the image and macro input/output converters.
 */
using System;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;

using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.General;

using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.JsonConverters;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Macros;
using ImageConverter = ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.JsonConverters.ImageConverter;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Macros;

public sealed class MacroMetaDataReader : IMetaDataReader
{
    /// <summary>
    /// Next reader in the chain; when it is null, unsupported component types throw instead of
    /// being delegated.
    /// </summary>
    private readonly IMetaDataReader _next;
    private readonly JsonSerializerOptions _options;

    public MacroMetaDataReader(IMetaDataReader next = null)
    {
        _next = next;
        _options = new JsonSerializerOptions
        {
            Converters = { new ImageConverter(), new MacroInputConverter(), new MacroOutputConverter() },
        };
    }

    public async Task<ComponentMetaDataBase> ReadFromZipStreamAsync(Stream stream, ComponentTypesEnum componentType)
    {
        if (componentType != ComponentTypesEnum.MacroDetection)
        {
            if (_next != null)
            {
                return await _next.ReadFromZipStreamAsync(stream, componentType);
            }

            throw new InvalidOperationException();
        }

        using var metaDataStream = new MemoryStream();
        // Runs the extraction of the archive entry named MetaData into the memory stream on the
        // thread pool.
        await Task.Run(() => { Zipper.Decompress(stream, metaDataStream, "MetaData"); });

        return await Deserialize(metaDataStream);
    }

    public async Task<ComponentMetaDataBase> ReadFromStreamAsync(Stream stream, ComponentTypesEnum componentType)
    {
        if (componentType != ComponentTypesEnum.MacroDetection)
        {
            if (_next != null)
            {
                return await _next.ReadFromStreamAsync(stream, componentType);
            }

            throw new InvalidOperationException();
        }

        // Seekable streams are rewound so the JSON is read from the start; a non-seekable stream
        // is read from its current position.
        if (stream.CanSeek)
        {
            stream.Seek(0, SeekOrigin.Begin);
        }

        return await Deserialize(stream);
    }

    private async Task<ComponentMetaDataBase> Deserialize(Stream metaDataStream)
    {
        // A JSON null literal deserializes to null and is turned into an exception here.
        var metaData = await JsonSerializer.DeserializeAsync<LibraryMacroMetaDataStoreModel>(metaDataStream, _options) ?? throw new InvalidOperationException();
        return metaData.CreateMacroMetaData();
    }
}
