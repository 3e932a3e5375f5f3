/*
 * Imports macros into the component library. Each macro is first checked against the drawing
 * document repository, with user prompts, and those needing no import are dropped. That list is
 * built eagerly, so all prompts come before any import work. Each kept macro then has its elements
 * initialized, has an older copy removed after confirmation, and is stored and added to the
 * library. Finally the project is marked modified and the imported macros are returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using Jalmenex.ExternalInterfaces;
using Jalmenex.General.Interfaces;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.ApplicationLayer.Macros;
using ProgramRelayFBD.ApplicationLayer.ProjectSerialization;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Entities.Elements;
using ProgramRelayFBD.DomainLayer.Events;
using ProgramRelayFBD.DomainLayer.Macroes;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.Macroes;
using ProgramRelayFBD.Properties;
using DomainEvents = DomainTemplates.DomainEvents;
using static Jalmenex.General.TaskExtensions;

namespace ProgramRelayFBD.ApplicationLayer.ComponentLibrary
{
	public sealed class ImportMacrosToComponentLibraryService : IImportMacrosToComponentLibraryService
	{
		private readonly ILibraryPresenter _libraryPresenter;
		private readonly IDrawingDocumentRepository _drawingDocumentRepo;
		private readonly IUpdateUserProgramService _updateUserProgram;
		private readonly IInitializeElementService _initializeElement;
		private readonly DomainTemplates.IDomainEventAsyncHandler<MacroTemplateStoredEvent> _macroTemplateStoredEventHandler;

		public ImportMacrosToComponentLibraryService(
			ILibraryPresenter libraryPresenter,
			IDrawingDocumentRepository drawingDocumentRepo,
			IUpdateUserProgramService updateUserProgram,
			IInitializeElementService initializeElement)
		{
			_libraryPresenter = libraryPresenter;
			_drawingDocumentRepo = drawingDocumentRepo;
			_updateUserProgram = updateUserProgram;
			_initializeElement = initializeElement;

			// The handler is built once from the same presenter and repository and reused for
			// every import.
			_macroTemplateStoredEventHandler = new MacroTemplateStoredEventHandler(libraryPresenter, drawingDocumentRepo);
		}

		public async Task<IEnumerable<Macro>> Import(
			IEnumerable<Macro> macros,
			IProgressPresenter progressPresenter,
			IShowingMessage showingMessage,
			bool overwriteModifiedMacro = true)
		{
			progressPresenter.ProgressVisibled = true;

			// Entries whose check returns null are left out; true means an older copy must be
			// removed first, false means a fresh import.
			var macroes = macros.Select(item => new {IsExist = IsExistMacro(item, showingMessage, overwriteModifiedMacro), Macro = item}).Where(item => item.IsExist.HasValue).ToList();

			progressPresenter.MaxValue = macroes.Count;
			var count = 0;

			var childTasks = macroes.Select(async item =>
			{
				var macro = item.Macro;
				var isExist = item.IsExist;

				// This runs before the lambda's first await, so each count is taken while ToList
				// starts the tasks one after another.
				progressPresenter.Report(++count);

				var initializeTasks = macro.ActiveLayer.Nodes.OfType<Element>().SelectMany(element => _initializeElement.InitializeDeserializedElement(element)).ToList();
				try
				{
					await Task.WhenAll(initializeTasks).WithAggregatedExceptions();
				}
				catch (AggregateException exception)
				{
					// Only ChildPropertyMacroException failures are tolerated; Handle rethrows any
					// other inner exceptions together.
					exception.Flatten().Handle(exceptionItem => exceptionItem is ChildPropertyMacroException);
				}

				_libraryPresenter.ActivateMacroGroup();

				if (isExist == true)
				{
					try
					{
						RemoveMacroFromLibrary(macro.UniqueId, showingMessage, _libraryPresenter);
					}
					catch (OperationCanceledException)
					{
						// A declined removal or a macro still in use skips this macro, and the
						// null is filtered from the result.
						return null;
					}
				}
                
				// The handler is registered only while Store runs, so a MacroTemplateStoredEvent
				// raised by storing reaches it, and the registration ends with the using block.
				using (DomainEvents.RegisterAsyncHandler<MacroTemplateStoredEvent>(_macroTemplateStoredEventHandler.Handle))
				{
					_drawingDocumentRepo.Store(macro);
					_libraryPresenter.AddMacroToLibrary(macro);
				}

				return macro;
			}).ToList();

			if (childTasks.Count > 0)
			{
				await Task.Factory.WhenAll(childTasks.ToArray()).WithAggregatedExceptions();
			}

			progressPresenter.ProgressVisibled = false;

			DomainEvents.RaiseWithDeferredCreation<ProjectModifiedEvent>(() => new ProjectModifiedEvent());

			_updateUserProgram.SetNeedUpdateProgram();

			// All tasks have finished here, so Result does not block.
			return childTasks.Select(item => item.Result).Where(item => item != null);
		}

		private void RemoveMacroFromLibrary(Guid macroId, IShowingMessage showMessageService, ILibraryPresenter libraryPresenter)
		{
			// Any answer other than Yes cancels; the caller turns the OperationCanceledException
			// into a skipped macro.
			if (showMessageService.ShowMessage(Resources.String162, MessageBoxButtons.YesNo, JalmenexSystemImages.Information) != DialogResult.Yes)
				throw new OperationCanceledException();

			var usingDocuments = libraryPresenter.FindMacroUsages(macroId).ToList();

			if (usingDocuments.Any())
			{
				// Lists each using document as a link before cancelling, since a macro still
				// placed in documents is not removed.
				showMessageService.ShowMessage(string.Format(Resources.String669, "<br/>" + string.Join("<br/>", usingDocuments.Select(item => $"<a href='{"show document"} {item.UniqueId}'>{item}</a>")) + "<br/><br/>"), MessageBoxButtons.OK, JalmenexSystemImages.Information);
				throw new OperationCanceledException();
			}

			_libraryPresenter.RemoveMacroFromLibraryByUniqueId(macroId);
		}

		private bool? IsExistMacro(Macro macro, IShowingMessage showMessageService, bool overwriteModifiedMacro = true)
		{
			if (!_drawingDocumentRepo.ContainsMacro(macro.UniqueId))
				return false;


			// Example: a stored macro with the same UniqueId and IdLastUpdating gives null, so an
			// identical copy is not imported again; a different IdLastUpdating with overwriting
			// allowed leads to the question below.
			if (_drawingDocumentRepo.ContainsMacro(macro.UniqueId, macro.IdLastUpdating) || !overwriteModifiedMacro)
				return null;

			var message = string.Format(Resources.String22, macro.DocumentName);
			// Any answer but No yields true, replacing the stored copy; No yields null and drops
			// the macro.
			return showMessageService.ShowMessage(message, MessageBoxButtons.YesNo, JalmenexSystemImages.Information) != DialogResult.No
				? true
				: new bool?();
		}
	}
}
