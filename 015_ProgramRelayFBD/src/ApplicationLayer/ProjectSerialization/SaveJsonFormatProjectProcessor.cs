/*
 * Step in a save chain. For the JSON format it stores the project's document and marks it saved.
 * It then forwards the command to the next step, if one exists, whatever the format.
 */
using ProgramRelayFBD.DomainLayer;

namespace ProgramRelayFBD.ApplicationLayer.ProjectSerialization;

public sealed class SaveJsonFormatProjectProcessor : ISaveProjectCommandProcessor
{
    private readonly ISaveProjectCommandProcessor? _next;
    private readonly IDrawingDocumentRepository _drawingDocumentRepo;

    public SaveJsonFormatProjectProcessor(IDrawingDocumentRepository drawingDocumentRepo, ISaveProjectCommandProcessor? next = null)
    {
        _next = next;
        _drawingDocumentRepo = drawingDocumentRepo;
    }

    public async Task Handle(SaveProjectCommand command)
    {
        if (command.Format == StorageFormat.Json)
        {
            await _drawingDocumentRepo.Store(command.Project.Document);
            // Marked saved only after Store completes. If Store throws, the document stays unsaved
            // and later steps are not run.
            command.Project.Document.MarkAsSaved();
        }

        if (_next != null)
        {
            await _next.Handle(command).WithAggregatedExceptions();
        }
    }
}
