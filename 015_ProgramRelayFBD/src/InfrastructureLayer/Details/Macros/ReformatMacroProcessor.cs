/*
 * Converts a macro source file into a zip archive with a "Template" entry and a "MetaData" entry.
 * Reading the source is handed to the next processor as a stream. After that call, the shared
 * DrawingDocumentRepository must hold at least one macro. That repository is then serialized as
 * the template text, while the metadata from the next processor's result is stored as indented
 * JSON. The archive is compressed to the destination file, and the same result is returned to the
 * caller.
 */
using System;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;
using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.ApplicationLayer.ProjectSerialization;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.JsonConverters;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Macros;

namespace ProgramRelayFBD.InfrastructureLayer.Details.Macros
{
	public sealed class ReformatMacroProcessor : IImportMacroProcessor<ImportMacroCommand>
	{
		const string TemplateSectionName = "Template";
		const string MetaDataSectionName = "MetaData";
		private readonly DrawingDocumentRepository _drawingDocumentRepo;
		private readonly IImportMacroProcessor<ImportMacroFromStreamCommand> _next;
		readonly JsonSerializerOptions _options;
        public ReformatMacroProcessor(DrawingDocumentRepository drawingDocumentRepo, IImportMacroProcessor<ImportMacroFromStreamCommand> next)
        {
            _next = next;
            _drawingDocumentRepo = drawingDocumentRepo ?? throw new ArgumentNullException(nameof(drawingDocumentRepo));
            // ImageConverter is registered so that image values in the metadata store model are
            // serialized by it.
            _options = new JsonSerializerOptions
            {
	            WriteIndented = true,
	            Converters =
	            {
		            new Adapters.Serialization.JsonConverters.ImageConverter()
	            }
            };
        }

        public async Task<ImportMacroCommandResult> Handle(ImportMacroCommand command)
        {
	        // The source stream stays open until Handle returns, which covers the awaited call to
	        // the next processor.
	        using var stream = File.OpenRead(command.SourceFileName);
            var result = await _next.Handle(new ImportMacroFromStreamCommand(stream));
            // If the import leaves no macro in the repository, the method throws here, before any
            // serialization, and no destination file is written.
            if (0 == _drawingDocumentRepo.GetMacroCount()) 
                throw new InvalidOperationException();
            var document = _drawingDocumentRepo.Serialize();
            using var documentStream = new MemoryStream();
            // AutoFlush makes each WriteAsync push the text into documentStream at once, so the
            // stream holds the whole document before it is added to the archive.
            using var writer = new StreamWriter(documentStream) { AutoFlush = true };
            await writer.WriteAsync(document);

            using var metaDataStream = new MemoryStream();
            await JsonSerializer.SerializeAsync(metaDataStream, MacroMetaDataStoreModel.From(result.MetaData), _options);
	        var archiveStream = new ZipEntryBuilder()
		        .AddEntry(TemplateSectionName, documentStream, false)
		        .AddEntry(MetaDataSectionName, metaDataStream, false)
		        .GetResult();
            Zipper.Compress(archiveStream, command.DestinationFileName);
            return result;
        }
    }
}
