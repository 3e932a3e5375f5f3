/*
 * Saves any open document by its type. Project documents go to the serialization presenter,
 * together with their new-document flag. Macros go to the macro save service. The two checks are
 * independent, and a document matching neither is not saved and raises no error.
 */
using Jalmenex.General.Interfaces;
namespace ProgramRelayFBD.ApplicationLayer.ProjectSerialization;

using DomainLayer.Project;
using ProgramRelayFBD.Behaviors;
using ProgramRelayFBD.Macroes;

public sealed class SaveAnyDocumentService : ISaveAnyDocumentService
{
    private readonly ISaveMacroService _saveMacroService;

    public SaveAnyDocumentService(ISaveMacroService saveMacroService)
    {
        _saveMacroService = saveMacroService;
    }

    public async Task Save(IDocument document, ISerializationView mainView, IMessageStreamOut messageStreamOut, ISerializationPresenter serializationPresenter)
    {
        if (document == null)
        {
            throw new ArgumentNullException(nameof(document));
        }

        // The specification is relied on to accept only DrawingDocument types; otherwise the cast
        // below throws InvalidCastException.
        if (ProjectDocumentTypeSpecification.Instance.IsSatisfied(document.GetType()))
        {
            var projectDocument = (DrawingDocument)document;

            // The new-document flag is passed so the presenter can tell a first save apart from an
            // update.
            await serializationPresenter
                .SaveProject(projectDocument, projectDocument.IsNewDocument)
                .WithAggregatedExceptions();
        }

        if (document is Macro macro)
        {
            await _saveMacroService.Save(macro, mainView, messageStreamOut);
        }
    }
}
