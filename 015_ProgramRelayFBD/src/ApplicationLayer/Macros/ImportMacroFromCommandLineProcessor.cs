/*
 * Imports a macro read from a command stream together with its child macros. It loads them all,
 * initializes every element of each, and stores each in the drawing document repository while a
 * stored-event handler is registered. Unlike the component library import it asks no questions and
 * checks for no existing copy, and it returns the owner's metadata.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using ProgramRelayFBD.ApplicationLayer.ProjectSerialization;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Entities.Elements;
using ProgramRelayFBD.DomainLayer.Macroes;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using DomainEvents = DomainTemplates.DomainEvents;
using static Jalmenex.General.TaskExtensions;
using Task = System.Threading.Tasks.Task;

namespace ProgramRelayFBD.ApplicationLayer.Macros
{
	public sealed class ImportMacroFromCommandLineProcessor : IImportMacroProcessor<ImportMacroFromStreamCommand>
	{
		private readonly IMacroInstanceFileRepository _macroInstanceFileRepo;
		private readonly IInitializeElementService _initializeElement;
		private readonly DomainTemplates.IDomainEventAsyncHandler<MacroTemplateStoredEvent> _macroTemplateStoredEventHandler;
		private readonly IDrawingDocumentRepository _drawingDocumentRepo;

		public ImportMacroFromCommandLineProcessor(
			IMacroInstanceFileRepository macroInstanceFileRepo,
			IInitializeElementService initializeElement,
			DomainTemplates.IDomainEventAsyncHandler<MacroTemplateStoredEvent> macroTemplateStoredEventHandler,
			IDrawingDocumentRepository drawingDocumentRepo)
		{
			_macroInstanceFileRepo = macroInstanceFileRepo;
			_initializeElement = initializeElement;
			_macroTemplateStoredEventHandler = macroTemplateStoredEventHandler;
			_drawingDocumentRepo = drawingDocumentRepo;
		}

		public async Task<ImportMacroCommandResult> Handle(ImportMacroFromStreamCommand command)
		{
			// The first loaded macro is taken as the owner; its metadata becomes the result.
			var macros = _macroInstanceFileRepo.LoadOwnerMacroWithChildren(command.Macro).ToList();

			var ownerMetaData = macros.ElementAtOrDefault(0)?.MetaData;
			// An empty list or an owner without metadata stops the import before anything is
			// stored.
			if (ownerMetaData == null)
			{
				throw new InvalidOperationException();
			}

			var childTasks = macros.Select(async macro =>
			{
				var initializeTasks = macro.ActiveLayer.Nodes.OfType<Element>().SelectMany(item => _initializeElement.InitializeDeserializedElement(item)).ToList();
				try
				{
					await Task.WhenAll(initializeTasks).WithAggregatedExceptions();
				}
				catch (AggregateException exception)
				{
					// Element initialization failures of type ChildPropertyMacroException are
					// ignored; any other failure is rethrown.
					exception.Flatten().Handle(item => item is ChildPropertyMacroException);
				}

				// Registering only around Store lets the handler react to this store's
				// MacroTemplateStoredEvent and to no later ones.
				using (DomainEvents.RegisterAsyncHandler<MacroTemplateStoredEvent>(_macroTemplateStoredEventHandler.Handle))
				{
					_drawingDocumentRepo.Store(macro);
				}
			}).ToList();

			if (childTasks.Count > 0)
			{
				await Task.Factory.WhenAll(childTasks.ToArray()).WithAggregatedExceptions();
			}

			return new ImportMacroCommandResult(ownerMetaData);
		}
	}
}
