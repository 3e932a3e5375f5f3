/*
 * Imports a device template from a stream and writes it out as a zip archive. Handle deserializes
 * the source into a BaseRs485DeviceModel and turns it into a snapshot through GetSnapshot. It then
 * serializes that snapshot and the model's metadata as indented JSON into two memory streams.
 * Finally it compresses them into the destination as the Template and MetaData entries.
 */
using Jalmenex.ExternalInterfaces;
using Jalmenex.InterfaceRs485.Models;
using ProgramRelayFBD.ApplicationLayer.ProjectSerialization;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.DeviceInterfaces;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization.StoreModels.DeviceTemplates;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.JsonConverters;
using System;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization;

public sealed class ImportDeviceTemplateProcessor : IImportDeviceTemplateProcessor<ImportDeviceTemplateFromStreamCommand>
{
    public ImportDeviceTemplateProcessor()
    {
        // Shared by both serializations, so the template JSON and the metadata JSON use the same
        // image converter and indentation.
        _options = new JsonSerializerOptions
        {
            WriteIndented = true,
            Converters =
            {
                new Adapters.Serialization.JsonConverters.ImageConverter()
            }
        };
    }

    public async Task Handle(ImportDeviceTemplateFromStreamCommand command)
    {
        BaseRs485DeviceModel deviceModel = BaseRs485DeviceModel.DeserializeFromStream(command.Source);

        // The using declarations keep both memory streams open until Handle returns, which is
        // after Zipper.Compress has run.
        using var deviceTemplateStream = new MemoryStream();
        await JsonSerializer.SerializeAsync(deviceTemplateStream, Rs485DeviceStoreModel.From(GetSnapshot(deviceModel)), _options);

        using var metaDataStream = new MemoryStream();
        await JsonSerializer.SerializeAsync(metaDataStream, DeviceMetaDataStoreModel.From(deviceModel.MetaData), _options);
        var result = new ZipEntryBuilder()
            .AddEntry("Template", deviceTemplateStream, false)
            .AddEntry("MetaData", metaDataStream, false)
            .GetResult();
        Zipper.Compress(result, command.Destination);
    }

    /// <summary>
    /// Only Rs485DeviceModel and OldRs485DeviceModel are supported; each builds its own snapshot,
    /// and any other model type throws NotSupportedException.
    /// </summary>
    internal static Rs485DeviceSnapshot GetSnapshot(BaseRs485DeviceModel model)
    {
        if (model is Rs485DeviceModel deviceModel)
            return deviceModel.CreateDeviceTemplateSnapshot();
        if (model is OldRs485DeviceModel oldRs485DeviceModel)
            return oldRs485DeviceModel.CreateDeviceTemplateSnapshot();
        throw new NotSupportedException();
    }

    private readonly JsonSerializerOptions _options;
}
