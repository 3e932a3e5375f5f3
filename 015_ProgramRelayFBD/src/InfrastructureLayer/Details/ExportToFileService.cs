using System;
using System.Threading.Tasks;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.ApplicationLayer.Macros;
using ProgramRelayFBD.ApplicationLayer.ST.Exporting;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.Macroes;

namespace ProgramRelayFBD.InfrastructureLayer.Details;

/// <summary>
/// Writes the bytes that an export processor makes to the file that it names.
/// </summary>
internal sealed class ExportToFileService : IExportToFileService
{
    private readonly IWriteToFileService _writeToFileService;

    public ExportToFileService(IWriteToFileService writeToFileService)
    {
        _writeToFileService = writeToFileService ?? throw new ArgumentNullException(nameof(writeToFileService));
    }

    public Task ExportMacro(Macro macro, string fileName, IExportToFileProcessor<ExportMacroCommand> processor)
    {
        return Export(processor.Handle(new ExportMacroCommand(macro, fileName)));
    }

    public Task ExportStProgramElement(Guid stProgramElementUId, IExportToFileProcessor<ExportStProgramElementCommand> processor)
    {
        return Export(processor.Handle(new ExportStProgramElementCommand(stProgramElementUId)));
    }

    private async Task Export(Task<ExportToFileCommandResult> export)
    {
        var result = await export;
        await _writeToFileService.WriteAsync(result.Buffer.ToArray(), result.FileName);
    }
}
