/*
 * Loads macros from a zip archive in two reads of the same stream. It first reads the macro
 * metadata from the archive, then extracts the Template entry and deserializes that text into a
 * freshly built drawing document repository. The macros owned by the metadata's UniqueId, together
 * with their children, are then loaded from that repository. Input that is not a zip archive is
 * rejected before anything is read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

using Jalmenex.ExternalInterfaces;
using Jalmenex.General;

using ProgramRelayFBD.ApplicationLayer.Macros;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.AdjustProcessors;
using ProgramRelayFBD.Macroes;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Macros;

public sealed class MacroTemplateReader : IMacroTemplateReader
{
    private readonly IDeviceTargetRepository _deviceTargetRepo;
    private readonly MacroMetaDataReader _macroMetaDataReader;

    public MacroTemplateReader(IDeviceTargetRepository deviceTargetRepo)
    {
        _deviceTargetRepo = deviceTargetRepo ?? throw new ArgumentNullException(nameof(deviceTargetRepo));
        _macroMetaDataReader = new MacroMetaDataReader();
    }

    public Task<IEnumerable<Macro>> ReadFromAsync(Stream stream)
    {
        // This method is not async, so a non-zip stream throws from the call itself rather than
        // from the returned task.
        if (!Zipper.IsZipped(stream))
        {
            throw new InvalidOperationException();
        }

        return GetMacroesFromArchive(stream);
    }

    private async Task<IEnumerable<Macro>> GetMacroesFromArchive(Stream archiveStream)
    {
        var metaData = await _macroMetaDataReader.ReadFromZipStreamAsync(archiveStream, ComponentTypesEnum.MacroDetection);
        using var documentStream = new MemoryStream();
        Zipper.Decompress(archiveStream, documentStream, "Template");
        // Each call builds its own repository around the shared device target repository. Its
        // serializer has RenameVariablesInDocumentVisitor as the only document visitor and no
        // store model processors.
        var repo = new DrawingDocumentRepository(
            _deviceTargetRepo,
            new ProjectSettingsModelRepository(),
            new VariableUniqueIdModificatorRepository(),
            new DocumentModelSerializer(new[] { new RenameVariablesInDocumentVisitor() }, Enumerable.Empty<IDocumentStoreModelProcessor>()));
        using var reader = new StreamReader(documentStream);
        repo.Deserialize(await reader.ReadToEndAsync());
        var service = new LoadOwnerMacroWithChildrenService(repo);
        // The result is materialized into a list before the method returns and its memory stream
        // and reader are disposed.
        return await service.LoadByOwnerUniqueId(metaData.UniqueId).ToListAsync();
    }
}
