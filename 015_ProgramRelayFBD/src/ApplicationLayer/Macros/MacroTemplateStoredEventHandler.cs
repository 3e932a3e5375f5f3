/*
 * Reacts to a stored macro template by reloading that macro and adding it to the library view.
 */
using System.Threading.Tasks;
using DomainTemplates;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Macroes;

namespace ProgramRelayFBD.ApplicationLayer.Macros
{
    public sealed class MacroTemplateStoredEventHandler : DomainTemplates.IDomainEventAsyncHandler<MacroTemplateStoredEvent>
    {
        private readonly ILibraryPresenter _libraryPresenter;
        private readonly IDrawingDocumentRepository _drawingDocumentRepo;

        public MacroTemplateStoredEventHandler(
            ILibraryPresenter libraryPresenter,
            IDrawingDocumentRepository drawingDocumentRepo)
        {
            _libraryPresenter = libraryPresenter;
            _drawingDocumentRepo = drawingDocumentRepo;
        }

        /// <summary>
        /// The macro is reloaded from the repository by the event's id, so the library receives the
        /// stored instance rather than one carried in the event.
        /// </summary>
        public async Task Handle(MacroTemplateStoredEvent ev)
        {
            var macro = await _drawingDocumentRepo.LoadMacroByUniqueId(ev.MacroUId);
            _libraryPresenter.AddMacroInstance(macro);
        }
    }
}
