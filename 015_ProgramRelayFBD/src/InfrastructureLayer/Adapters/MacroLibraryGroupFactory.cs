/*
 * Builds the macro library group shown in a Nevron library browser. OpenLibraryGroup creates an
 * instance of the given library document type and fills it with the macro elements that the
 * presenter builds from the drawing document's templates. It then attaches the caller's
 * node-removing handler and opens the document in the browser as a named group. The group is set
 * to multiple selection, its library move tool is replaced, and its large and small images come
 * from an embedded icon.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using Nevron.Dom;
using Nevron.UI.WinForm.Controls;
using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.Properties;
using NToolbox = ProgramRelayFBD.NMyLibraryMoveTool;
using Resource = Nevron.Diagram.WinForm.NDWFR;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    public class MacroLibraryGroupFactory
    {
        private readonly LibraryPresenter _libraryController;

        public MacroLibraryGroupFactory(LibraryPresenter libraryController)
        {
            // A null presenter is rejected here, so OpenLibraryGroup can call it without checking.
            _libraryController = libraryController ?? throw new InvalidOperationException(nameof (libraryController));
        }

        public NLibraryGroup OpenLibraryGroup(DrawingDocument document, NLibraryBrowser browser, Type typeLibraryDocument, ChildNodeCancelEventHandler removeMacroElementHandler)
        {
          // typeLibraryDocument must derive from LibraryDocumentBase and have a public
          // parameterless constructor; otherwise CreateInstance or the cast throws.
          LibraryDocumentBase libraryDocumentBase = (LibraryDocumentBase) Activator.CreateInstance(typeLibraryDocument);
          libraryDocumentBase.Info.Title = Resources.String4;
          libraryDocumentBase.BeginInit();
          foreach (Element element in _libraryController.CreateElementMacroFromTemplates(document))
            DrawingDocument.AddElementToLibrary(libraryDocumentBase, element, element.Title, document);
          libraryDocumentBase.EndInit();
          libraryDocumentBase.EventSinkService.NodeRemoving += removeMacroElementHandler;
          NLibraryGroup nlibraryGroup = browser.OpenLibraryGroup(libraryDocumentBase);
          nlibraryGroup.Name = "Macroes";
          nlibraryGroup.View.Selection.Mode = DiagramSelectionMode.Multiple;
          // Replaces the view's tool registered under the library-move resource name with the
          // program's own move tool.
          ExtensionNevronMethods.ReplaceTool(nlibraryGroup.View, Resource.ToolLibraryMove, new NToolbox());
          using (Stream manifestResourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("ProgramRelayFBD.Resources.macroes.ico"))
          {
            // The 16x16 icon is made from the embedded icon. Both icons are disposed once they are
            // copied into bitmaps, and the group keeps the bitmaps.
            using (System.Drawing.Icon icon = new System.Drawing.Icon(manifestResourceStream))
            using (System.Drawing.Icon smallIcon = new System.Drawing.Icon(icon, 16, 16))
            {
              nlibraryGroup.SmallImage = smallIcon.ToBitmap();
              nlibraryGroup.Image = icon.ToBitmap();
            }
          }
          return nlibraryGroup;
        }
    }
}
