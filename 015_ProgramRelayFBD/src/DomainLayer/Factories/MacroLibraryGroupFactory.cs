/*
 * Builds the library browser group of macro elements. It creates a library document of the
 * requested type and fills it with macros that the library presenter makes from templates. Then it
 * hooks the caller's removal handler and opens the document in the browser with its own move tool
 * and icons.
 */
using System;
using System.Drawing;
using System.Reflection;
using Nevron.Diagram.WinForm;
using Nevron.Dom;
using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.ApplicationLayer.ComponentsLibrary;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.DomainLayer.Factories
{
	public class MacroLibraryGroupFactory
	{
		private readonly LibraryPresenter _libraryController;

		public MacroLibraryGroupFactory(LibraryPresenter libraryController)
		{
			_libraryController = libraryController ?? throw new InvalidOperationException(nameof(libraryController));
		}

		public NLibraryGroup OpenLibraryGroup(
			DrawingDocument document, 
			NLibraryBrowser browser, 
			Type typeLibraryDocument, 
			ChildNodeCancelEventHandler removeMacroElementHandler)
		{
			// The type must have a parameterless constructor and derive from LibraryDocumentBase,
			// or the creation or the cast throws.
			var libraryDocument = (LibraryDocumentBase)Activator.CreateInstance(typeLibraryDocument);
			libraryDocument.Info.Title = Resources.String4;
			libraryDocument.BeginInit();

			foreach (var template in _libraryController.CreateElementMacroFromTemplates(document))
			{
				DrawingDocument.AddElementToLibrary(libraryDocument, template, template.Title, document);
			}
			libraryDocument.EndInit();

			var sinkService = libraryDocument.EventSinkService;
			// Removals of nodes from the library document go through the caller's handler.
			sinkService.NodeRemoving += removeMacroElementHandler;

			var libraryGroup = browser.OpenLibraryGroup(libraryDocument);
			libraryGroup.Name = "Macroes";
			libraryGroup.View.Selection.Mode = DiagramSelectionMode.SelectElements;
			libraryGroup.View.ReplaceTool(NDWFR.ToolLibraryMove, new NMyLibraryMoveTool(), true);

			var assembly = Assembly.GetExecutingAssembly();
			using (var fileStream = assembly.GetManifestResourceStream("ProgramRelayFBD.Resources.macroes.ico"))
			{
				using (var icon = new Icon(fileStream))
				using (var smallIcon = new Icon(icon, 16, 16))
				{
					// ToBitmap makes new images, so they stay valid after the icons are disposed.
					libraryGroup.SmallImage = smallIcon.ToBitmap();
					libraryGroup.Image = icon.ToBitmap();
				}
			}
			return libraryGroup;
		}
	}
}
