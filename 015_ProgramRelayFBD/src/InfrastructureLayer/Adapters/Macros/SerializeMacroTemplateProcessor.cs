/*
 * Builds the bytes of a macro export file as a zip with three entries. "Template" holds the
 * serialized drawing document text, "MetaData" holds JSON of the macro metadata with a generated
 * screenshot, and "MinRequiredVersion" holds the version text. If a next processor is set, it runs
 * first; its result is awaited but discarded, and this processor returns its own result. That
 * result pairs the zip bytes with the command's file name.
 */
using System.Drawing;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;
using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.Macros;
using ProgramRelayFBD.DomainLayer.Macroes;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.JsonConverters;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Macros;
using ProgramRelayFBD.Macroes;
using ImageConverter = ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.JsonConverters.ImageConverter;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Macros
{
    public sealed class SerializeMacroTemplateProcessor : IExportToFileProcessor<ExportMacroCommand>
    {
        private readonly JsonSerializerOptions _options;
        private readonly IExportToFileProcessor<ExportMacroCommand>? _next;
        private readonly DrawingDocumentRepository _drawingDocumentRepo;
        private readonly IGenerateElementScreenshot _generateElementScreenshot;
        private readonly GetMinRequiredVersionService _getMinRequiredVersionService;

        public SerializeMacroTemplateProcessor(DrawingDocumentRepository drawingDocumentRepo, IGenerateElementScreenshot generateElementScreenshot,
            GetMinRequiredVersionService getMinRequiredVersionService, IExportToFileProcessor<ExportMacroCommand>? next = null)
		{
            _next = next;
            _drawingDocumentRepo = drawingDocumentRepo;
            _generateElementScreenshot = generateElementScreenshot;
            _getMinRequiredVersionService = getMinRequiredVersionService;
            // The converters let the image and the macro inputs and outputs in the metadata store
            // model be written as JSON.
            _options = new JsonSerializerOptions() { Converters = { new ImageConverter(), new MacroInputConverter(), new MacroOutputConverter() } };
        }

        public async Task<ExportToFileCommandResult> Handle(ExportMacroCommand command)
        {
            // Only the side effects of the next processor matter here; its returned result is not
            // used.
            if (_next != null)
                await _next.Handle(command);

			var documentContent = _drawingDocumentRepo.Serialize();
			using var templateStream = new MemoryStream();
            // AutoFlush pushes the written text into templateStream before the seek below; without
            // it, characters could stay buffered in the writer and the entry would be incomplete.
            using var writer = new StreamWriter(templateStream) { AutoFlush = true };
            await writer.WriteAsync(documentContent);
            // Each stream is rewound to position 0 so the zip entry is read from its start rather
            // than from where writing ended.
            templateStream.Seek(0, SeekOrigin.Begin);

            var macro = ElementMacro.Create(command.Macro);
            // The macro is initialized before the screenshot is generated from it; Size.Empty is
            // passed as the requested size.
            macro.Initialize();
            var library = MacroMetaData.CreateWithScreenshot(_generateElementScreenshot.Generate(macro, command.Macro.DocumentName, command.Macro.Descriptor, Size.Empty), command.Macro.MetaData);
            using var metaDataStream = new MemoryStream();
			await JsonSerializer.SerializeAsync(metaDataStream, LibraryMacroMetaDataStoreModel.From(library), _options);
            metaDataStream.Seek(0, SeekOrigin.Begin);

            using var versionStream = new MemoryStream();
            // This writer has no AutoFlush, so the explicit Flush before rewinding is what moves
            // the version text into versionStream.
            using var versionWriter = new StreamWriter(versionStream);
            var version = _getMinRequiredVersionService.GetVersion(command.Macro);
            await versionWriter.WriteAsync(version);
            versionWriter.Flush();
            versionStream.Seek(0, SeekOrigin.Begin);

            // "MetaData" is the same entry name that ExternalComponentMetaDataReader extracts; all
            // three streams stay open until the method returns, after Compress has produced the
            // bytes.
            var bytes = Zipper.Compress(new ZipEntryBuilder().AddEntry("Template", templateStream).AddEntry("MetaData", metaDataStream).AddEntry("MinRequiredVersion", versionStream).GetResult());
            return new ExportToFileCommandResult(bytes, command.FileName);
        }
    }
}
