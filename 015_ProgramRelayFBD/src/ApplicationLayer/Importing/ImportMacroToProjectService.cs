/*
 * Imports macro templates into the open project, either from a .tple file or from macros on the
 * clipboard. Any other command goes to the next processor in the chain, if one was given. Both
 * import paths end in ImportMacros, which drops macros that are current or declined, removes
 * replaced ones from the library after confirmation, stores each macro and adds it to the library.
 * The stored-event handler is registered only while that storing runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using DomainTemplates;
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.ApplicationLayer.Interfaces;
using ProgramRelayFBD.ApplicationLayer.Macros;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Macroes;
using ProgramRelayFBD.InfrastructureLayer.Adapters.HyperLinks;
using ProgramRelayFBD.Macroes;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.ApplicationLayer.Importing
{
    public sealed class ImportMacroToProjectService :
        IImportComponentFromFileProcessor, IImportComponentFromClipboardProcessor
    {
        private readonly IMacroTemplateReader _macroTemplateReader;
        private readonly ICheckImportDataForCompatibilityService _checkImportDataService;
        private readonly IFormView _formView;
        private readonly ILibraryPresenter _libraryPresenter;
        private readonly IDrawingDocumentRepository _drawingDocumentRepo;
        /// <summary>
        /// Built in the constructor from the same presenter and repository, and registered only
        /// inside ImportMacros.
        /// </summary>
        private readonly DomainTemplates.IDomainEventAsyncHandler<MacroTemplateStoredEvent> _macroTemplateStoredEventHandler;
        private readonly IImportComponentFromFileProcessor _nextImportFromFileProcessor;
        private readonly IImportComponentFromClipboardProcessor _nextImportFromClipboardProcessor;

        public ImportMacroToProjectService(
            IMacroTemplateReader macroTemplateReader,
            ICheckImportDataForCompatibilityService checkImportDataService,
            IFormView formView,
            ILibraryPresenter libraryPresenter,
            IDrawingDocumentRepository drawingDocumentRepo,
            IImportComponentFromFileProcessor nextImportFromFileProcessor = null,
            IImportComponentFromClipboardProcessor nextImportFromClipboardProcessor = null
        )
        {
            _macroTemplateReader = macroTemplateReader;
            _checkImportDataService = checkImportDataService;
            _formView = formView;
            _libraryPresenter = libraryPresenter;
            _drawingDocumentRepo = drawingDocumentRepo;
            _nextImportFromFileProcessor = nextImportFromFileProcessor;
            _nextImportFromClipboardProcessor = nextImportFromClipboardProcessor;
            _macroTemplateStoredEventHandler = new MacroTemplateStoredEventHandler(libraryPresenter, drawingDocumentRepo);
        }

        public async Task Import(ImportFromFileCommand command)
        {
            // The extension is compared case-insensitively, so ".TPLE" is accepted too.
            if (!String.Equals(command.FileExtension, ".tple", StringComparison.OrdinalIgnoreCase))
            {
                if (_nextImportFromFileProcessor != null)
                    await _nextImportFromFileProcessor.Import(command);

                return;
            }

            // The file is buffered in memory so that both the version check and the reader can use
            // it.
            var memory = new MemoryStream();
            try
            {
                await command.FileStream.CopyToAsync(memory);

                await _checkImportDataService.CheckVersion(memory);

                IEnumerable<Macro> result = 
                    (await _macroTemplateReader.ReadFromAsync(memory)).ToList();

                await ImportMacros(result, _libraryPresenter);
            }
            finally
            {
                memory?.Dispose();
            }
        }

        /// <summary>
        /// An empty clipboard list goes on down the chain. Because overwriteModifiedMacro is false
        /// here, a macro that already exists is skipped without any prompt.
        /// </summary>
        public async Task Import(ImportFromClipboardCommand command)
        {
            if (!command.Macros.Any())
            {
                if (_nextImportFromClipboardProcessor != null)
                    await _nextImportFromClipboardProcessor.Import(command);

                return;
            }

            await ImportMacros(command.Macros, _libraryPresenter, false);
        }

        /// <summary>
        /// Removes a macro's master from the library group, or throws instead. It throws
        /// InvalidOperationException when no master's first ElementMacro has the id. It throws
        /// OperationCanceledException when the user does not answer Yes, or when documents still
        /// use the macro.
        /// </summary>
        private void RemoveMacroFromLibrary(Guid macroId, NLibraryGroup macroGroup, IShowingMessage showMessageService, ILibraryPresenter libraryPresenter)
        {
            var masterInMacroLib = ((LibraryDocumentBase)macroGroup.Document).FindMaster(
                (master) => { 
                    ElementMacro element = master.Nodes.OfType<ElementMacro>().FirstOrDefault();
                    return element != null &&
                    object.Equals(element.UniqueIdMacro, macroId);
                });
            if (masterInMacroLib == null)
                throw new InvalidOperationException();
            if (showMessageService.ShowMessage(
            Resources.ConfirmOfDeleteFromLibrary,
            MessageBoxButtons.YesNo,
            JalmenexSystemImages.Information) != DialogResult.Yes)
            {
                throw new OperationCanceledException();
            }
            var macroUsages = libraryPresenter.FindMacroUsages(macroId).ToList();
                  
            if (macroUsages.Any())
            {
                var documentEditorProcessor = new ShowMacroEditorProcessor(_formView.Presenter, _formView.Window);
                // Each usage becomes a link whose href is "show document" followed by its
                // UniqueId; clicks go to ShowMacroEditorProcessor.
                showMessageService.ShowMessage(
                    string.Format(Resources.DocumentsWithMacroFound,
                        "<br/>"+string.Join("<br/>", macroUsages.Select(item => 
                            string.Format("<a href='{2} {0}'>{1}</a>", item.UniqueId, item, "show document"))) + "<br/><br/>"),
                    MessageBoxButtons.OK,
                    JalmenexSystemImages.Information,
                    window: _formView.Window,
                    hyperLinkProcessor: documentEditorProcessor);
                throw new OperationCanceledException();
            }

            _formView.LibraryPresenter.RemoveMacroFromLibrary(macroGroup, masterInMacroLib);
        }

        /// <summary>
        /// Imports and returns the macros that were actually stored. An unset project document
        /// throws ArgumentException before anything is done.
        /// </summary>
        private async Task<IEnumerable<Macro>> ImportMacros(IEnumerable<Macro> macros, ILibraryPresenter libraryPresenter, bool overwriteModifiedMacro = true)
        {
            DrawingDocument projectDoc = _formView.GetProjectDocument();
            if (projectDoc == null)
                throw new ArgumentException(Resources.ProjectNotDefined);

            // IsExistMacro runs for each macro when ToList is called, so all overwrite prompts
            // come before the progress display, and entries that come back null are dropped.
            var macroesExist = macros
                .Select(item => new
                {
                    IsExist = IsExistMacro(item,  _formView.Presenter, overwriteModifiedMacro),
                    Macro = item
                })
                .Where(item => item.IsExist != null)
                .ToList();

            _libraryPresenter.ShowProgress(macroesExist.Count);
            int count = 0;
            using (DomainEvents.RegisterAsyncHandler<MacroTemplateStoredEvent>(_macroTemplateStoredEventHandler.Handle))
            {
                // The lambdas are started together through WhenAll, and each one advances the
                // shared progress counter.
                var result = await Task.WhenAll(macroesExist.Select(async m =>
                {
                    _libraryPresenter.ReportProgress(++count);

                    Macro macro = m.Macro;
                    NLibraryBrowser libraryBrowser = _formView.LibraryPresenter.LibraryBrowser;
                    NLibraryGroup group = _formView.LibraryPresenter.GetMacroGroup(); ;
                    if (libraryBrowser.ActiveBand != group)
                        libraryBrowser.ActiveBand = group;

                    // true means replace: the old master is removed first. If removal is
                    // cancelled, that macro yields null and is not stored; an
                    // InvalidOperationException propagates.
                    if (m.IsExist == true)
                    {
                        try
                        {
                            RemoveMacroFromLibrary(macro.UniqueId, group, _formView.Presenter, libraryPresenter);
                        }
                        catch (OperationCanceledException)
                        {
                            return null;
                        }
                    }

                    // Store, then mark as saved, then add a new element to the macro group under
                    // the project document.
                    await _drawingDocumentRepo.Store(macro);

                    macro.MarkAsSaved();

                    ElementMacro element = ElementMacro.Create(macro);
                    element.Initialize(null);
                    DrawingDocument.AddElementToLibrary(group.Document, element, element.Title, projectDoc);
                    return macro;
                }));

                // These steps run even when every macro was skipped.
                _libraryPresenter.HideProgress();
                projectDoc.IsModified = true;
                _formView.SetNeedUpdateProgram();
                return result.Where(item => item != null);
            }
        }

        /// <summary>
        /// Returns false when the repository lacks the macro, so it is imported fresh. Returns
        /// null, meaning skip, when the same IdLastUpdating is already stored or when overwriting
        /// is off. Otherwise the user is asked: any answer except No gives true, meaning replace,
        /// and No gives null.
        /// </summary>
        private bool? IsExistMacro(Macro macro, IShowingMessage showMessageService, bool overwriteModifiedMacro = true)
        {
            if (!(_drawingDocumentRepo.ContainsMacro(macro.UniqueId)))
            {
                return false;
            }

            if (_drawingDocumentRepo.ContainsMacro(macro.UniqueId, macro.IdLastUpdating) || !overwriteModifiedMacro)
            {
                return null;
            }

            if (showMessageService.ShowMessage(
                    String.Format(Resources.MacroExistsButModified,
                        macro.DocumentName),
                    MessageBoxButtons.YesNo,
                    JalmenexSystemImages.Information) != DialogResult.No)
            {
                return true;
            }

            return null;
        }
    }
}
