/*
 * Builds the bytes of an exported macro file as a zip with three entries. These are the serialized
 * drawing document as "Template", JSON metadata that includes a rendered screenshot of the macro
 * as "MetaData", and the minimum required version as "MinRequiredVersion". An optional next
 * processor is awaited first, but only the zip built here is returned. Each entry is written to
 * its own memory stream and rewound before compression.
 */
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.Macros;
using ProgramRelayFBD.DomainLayer.Macroes;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.JsonConverters;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Macros;
using ProgramRelayFBD.Macroes;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using Jalmenex.ExternalInterfaces;


namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Macros;

public sealed class SerializeMacroTemplateProcessor : IExportToFileProcessor<ExportMacroCommand>
{
    /// <summary>
    /// The converters added here handle the image, macro input and macro output types when the
    /// metadata store model is serialized.
    /// </summary>
    private readonly JsonSerializerOptions _options;
    /// <summary>
    /// Optional next processor, null by default.
    /// </summary>
    private readonly IExportToFileProcessor<ExportMacroCommand> _next;
    private readonly DrawingDocumentRepository _drawingDocumentRepo;
    private readonly IGenerateElementScreenshot _generateElementScreenshot;
    private readonly GetMinRequiredVersionService _getMinRequiredVersionService;

    public SerializeMacroTemplateProcessor(DrawingDocumentRepository drawingDocumentRepo, IGenerateElementScreenshot generateElementScreenshot,
        GetMinRequiredVersionService getMinRequiredVersionService, IExportToFileProcessor<ExportMacroCommand> next = null)
    {
        _next = next;
        _drawingDocumentRepo = drawingDocumentRepo;
        _generateElementScreenshot = generateElementScreenshot;
        _getMinRequiredVersionService = getMinRequiredVersionService;

        _options = new JsonSerializerOptions
        {
            Converters =
            {
                new ImageConverter(),
                new MacroInputConverter(),
                new MacroOutputConverter()
            },
        };
    }

    public async Task<ExportToFileCommandResult> Handle(ExportMacroCommand command)
    {
        // The next processor's result is discarded; it runs only for its side effects, before this
        // processor starts its own work.
        if (_next is not null)
            await _next.Handle(command);

        var json = _drawingDocumentRepo.Serialize();

        var templateStream = new MemoryStream();
        // AutoFlush pushes the JSON into the memory stream on each write, so the stream is
        // complete before it is rewound.
        using var writer = new StreamWriter(templateStream) { AutoFlush = true };
        await writer.WriteAsync(json);

        // A block element is built from the macro and initialized with null only to render the
        // screenshot that goes into the metadata.
        var blockMacro = ElementMacro.Create(command.Macro);
        blockMacro.Initialize(null);
        var screenshot = _generateElementScreenshot.Generate(blockMacro, command.Macro.DocumentName, command.Macro.Descriptor);
        var metaData = MacroMetaData.CreateWithScreenshot(screenshot, command.Macro.MetaData);

        using var metaDataStream = new MemoryStream();
        // The metadata is mapped to its store model and serialized with the options built in the
        // constructor.
        await JsonSerializer.SerializeAsync(metaDataStream, LibraryMacroMetaDataStoreModel.From(metaData), _options);

        using var versionStream = new MemoryStream();
        using var versionWriter = new StreamWriter(versionStream);
        var version = _getMinRequiredVersionService.GetVersion(command.Macro);
        await versionWriter.WriteAsync(version);
        // This writer has no AutoFlush, so without this Flush the version text could stay buffered
        // and the entry would be empty.
        versionWriter.Flush();
        // Rewound so the zip builder reads each entry from the start.
        templateStream.Seek(0, SeekOrigin.Begin);
        metaDataStream.Seek(0, SeekOrigin.Begin);
        versionStream.Seek(0, SeekOrigin.Begin);

        // The three entry names are fixed strings, so a reader of the file has to look entries up
        // by these exact names.
        var bytes = Zipper.Compress(new ZipEntryBuilder()
            .AddEntry("Template", templateStream)
            .AddEntry("MetaData", metaDataStream)
            .AddEntry("MinRequiredVersion", versionStream)
            .GetResult());

        // The zip bytes are paired with the file name taken from the command.
        return new ExportToFileCommandResult(bytes, command.FileName);
    }
}
