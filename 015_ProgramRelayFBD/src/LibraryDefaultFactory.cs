/*
 * Builds the component library tabs shown beside an FBD drawing. Function and function-block
 * groups are created in code, the macro group is opened through a separate factory, and any
 * further FBD elements listed in the device description are added last. Each group this class
 * builds is an instance of the given library document type. It is stored in a dictionary keyed by
 * group name, locked against node removal, and shown as a tab. The call order in InitializeLibrary
 * matters because the last step looks up the groups filled in by the earlier steps to skip
 * duplicates and reuse groups.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Nevron.Diagram;
using Nevron.Dom;
using Nevron.GraphicsCore;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.General;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.ComponentsLibrary;
using ProgramRelayFBD.DomainLayer.Factories;
using ProgramRelayFBD.Factories;
using ProgramRelayFBD.Factories.ElementBuilders;
using ProgramRelayFBD.Properties;
using Jalmenex.ProgrammableRelayGeneral.Interfaces;

namespace ProgramRelayFBD
{
	internal sealed class LibraryDefaultFactory : ILibraryFactory
	{
		/// <summary>
		/// Dictionary key and tab name for the function group; the other group names are internal
		/// so other classes can use them.
		/// </summary>
		private const string NAME_GROUP_FUNCTION = "Function";
		internal const string NAME_GROUP_FUNCTIONBLOCK = "FunctionBlock";
		internal const string NameGroupMacroes = "Macroes";
		/// <summary>
		/// Prefix joined to a device-description type name, so a NameType of Foo is looked up as
		/// ProgramRelayFBD.Foo.
		/// </summary>
		internal const string NamespaceName = "ProgramRelayFBD.";

		private readonly LibraryPresenter _libraryController;
		/// <summary>
		/// Maps a group name to its library document; it is filled by the function, function-block
		/// and exclusive-element steps, and is searched for duplicates.
		/// </summary>
		private readonly Dictionary<string, NLibraryDocument> _libraryDocuments;
		private readonly MacroLibraryGroupFactory _macroLibraryGroupFactory;
		private readonly AddLibraryComponentTabService _addLibraryComponentTab;

		public LibraryDefaultFactory(LibraryPresenter libraryController, MacroLibraryGroupFactory macroLibraryGroupFactory)
		{
			_libraryController = libraryController;
			_libraryDocuments = new Dictionary<string, NLibraryDocument>();
			_macroLibraryGroupFactory = macroLibraryGroupFactory;
			_addLibraryComponentTab = new AddLibraryComponentTabService(libraryController.LibraryBrowser);
		}

		/// <summary>
		/// The document must be a DrawingDocument, because its DeviceDescription supplies the
		/// exclusive elements.
		/// </summary>
		public void InitializeLibrary(IDocumentContainerWithLibraryComponents documentContainer, Type typeLibraryDocument)
		{
			DrawingDocument drawing = (DrawingDocument)documentContainer.Document;
			CreateFunctionLibrary(_libraryController, drawing, typeLibraryDocument);
			CreateFunctionBlockLibrary(_libraryController, drawing, typeLibraryDocument);
			CreateMacroesLibrary(drawing, typeLibraryDocument);
			BuilderExclusiveElements(drawing, typeLibraryDocument, TypeDocument.FBD);
		}

		/// <summary>
		/// Attached to the NodeRemoving event of each group built here, so users cannot delete the
		/// stock elements from those tabs.
		/// </summary>
		private static void CancelNodeRemoving(NChildNodeCancelEventArgs args)
		{
			args.Cancel = true;
		}

		/// <summary>
		/// Only items whose TypeDocument matches the requested document type are considered; the
		/// others are skipped.
		/// </summary>
		private void BuilderExclusiveElements(DrawingDocument drawing, Type typeLibraryDocument, TypeDocument typeDocument)
		{
			foreach (ItemElements itemElements in drawing.DeviceDescription.listElements)
			{
				if (itemElements.TypeDocument != typeDocument)
				{
					continue;
				}

				// An item counts as present only when some master already holds an element with
				// the same TypeFB and the same runtime class short name; matching on only one of
				// the two is not enough.
				bool alreadyPresent = _libraryDocuments.Values
					.SelectMany(library => library.Nodes.OfType<NMaster>())
					.SelectMany(master => master.Nodes.OfType<Element>())
					.Any(child => child != null
						&& child.TypeFB == itemElements.TypeFB
						&& child.GetType().Name == itemElements.NameType);
				if (alreadyPresent)
				{
					continue;
				}

				string groupName = itemElements.NameGroup;
				NLibraryDocument libraryDocument;
				// A group is created the first time an item names it, and later items with the
				// same NameGroup reuse it; such tabs get no icons.
				if (!_libraryDocuments.TryGetValue(groupName, out libraryDocument))
				{
					libraryDocument = (LibraryDocumentBase)Activator.CreateInstance(typeLibraryDocument);
					libraryDocument.Info.Title = groupName;
					libraryDocument.EventSinkService.NodeRemoving += CancelNodeRemoving;
					_libraryDocuments[groupName] = libraryDocument;
					_addLibraryComponentTab.AddTabFromDocument(libraryDocument, groupName, (Image)null, (Image)null);
				}

				try
				{
					// Type.GetType with a name that has no assembly part only searches the calling
					// assembly and the core library.
					Type elementType = Type.GetType(NamespaceName + itemElements.NameType);
					if (elementType == null)
					{
						throw new ArgumentException(string.Format(Resources.String525, itemElements.NameType));
					}
					// The element class needs a constructor that takes the title and the TypeFB;
					// without one a MissingMethodException is raised and caught below.
					Element element = (Element)Activator.CreateInstance(elementType, new object[] { itemElements.Title, itemElements.TypeFB });
					element.Inizialize(null);
					DrawingDocument.AddElementToLibrary(libraryDocument, element, element.Title, drawing);
				}
				catch (MissingMethodException ex)
				{
					// A failure only skips this element, and the loop goes on; a group document
					// created for it in this pass stays in place.
					MessageBoxEx.Show(ex.Message, Brand.Current.AppTitle, MessageBoxButtons.OK, JalmenexSystemImages.Error);
				}
				catch (ArgumentException ex)
				{
					MessageBoxEx.Show(ex.Message, Brand.Current.AppTitle, MessageBoxButtons.OK, JalmenexSystemImages.Error);
				}
			}
		}

		private void CreateFunctionLibrary(ILibraryController library, DrawingDocument drawing, Type typeLibraryDocument)
		{
			LibraryDocumentBase document = (LibraryDocumentBase)Activator.CreateInstance(typeLibraryDocument);
			document.Info.Title = Resources.String3;
			// BeginInit and EndInit wrap the bulk additions; the removal handler is attached only
			// after EndInit.
			document.BeginInit();

			// Each element is built with Inizialize(null) before it is added, which is the same
			// pattern as the loops below.
			ElementLogic logic = new ElementLogic("AND", new NPointF(0f, 0f), false, 2, 1, 1, FB.AND);
			logic.Inizialize(null);
			DrawingDocument.AddElementToLibrary(document, logic, Resources.String10, drawing);

			logic = new ElementLogic("OR", new NPointF(0f, 0f), false, 2, 1, 0, FB.OR);
			logic.Inizialize(null);
			DrawingDocument.AddElementToLibrary(document, logic, Resources.String11, drawing);

			logic = new ElementLogic("NOT", new NPointF(0f, 0f), true, 1, 1, 0, FB.NOT);
			logic.Inizialize(null);
			DrawingDocument.AddElementToLibrary(document, logic, Resources.String12, drawing);

			logic = new ElementLogic("XOR", new NPointF(0f, 0f), false, 2, 1, 0, FB.XOR);
			logic.Inizialize(null);
			DrawingDocument.AddElementToLibrary(document, logic, Resources.String13, drawing);

			// Array order is the order in which the elements are added to the tab.
			Element[] elements =
			{
				new ElementAriphmetic("ADD", FB.ADD),
				new ElementAriphmetic("SUB", FB.SUB),
				new ElementAriphmetic("MUL", FB.MUL),
				new ElementAriphmetic("DIV", FB.DIV),
				new ElementAriphmetic("MOD", FB.MOD),
				new ElementCompare("EQ", FB.EQ),
				new ElementCompare("GT", FB.GT),
				new ElementSEL("SEL"),
				new ElementSHIFT("SHL", FB.SHL),
				new ElementSHIFT("SHR", FB.SHR),
				new ElementEXTRACT("EXTRACT"),
				new ElementPUTBIT("PUTBIT"),
				new ElementDECODE32("DC32", FB.DC32),
				new ElementDECODE32("CD32", FB.CD32)
			};
			foreach (Element element in elements)
			{
				element.Inizialize(null);
				DrawingDocument.AddElementToLibrary(document, element, element.Title, drawing);
			}

			document.EndInit();
			document.EventSinkService.NodeRemoving += CancelNodeRemoving;
			_libraryDocuments[NAME_GROUP_FUNCTION] = document;
			AddTabWithIcon(drawing, document, NAME_GROUP_FUNCTION, "ProgramRelayFBD.Resources.fxOne.ico");
		}

		/// <summary>
		/// Every function block gets one output named Q of the given type, and its inputs keep the
		/// order in which they are passed.
		/// </summary>
		private static ElementBaseDirector CreateDirector(ElementBuilder builder, VariableType outputType, params InputDescription[] inputs)
		{
			return new FunctionalBlocksDirector(builder, inputs, new[] { new Tuple<string, VariableType>("Q", outputType) });
		}

		private static InputDescription BoolInput(string name)
		{
			// Bool inputs pass true and no text primitive name, while IntInput passes false and
			// names a text primitive.
			return new InputDescription(name, VariableType.Bool, true, null);
		}

		private static InputDescription IntInput(string name, string textPrimitive)
		{
			return new InputDescription(name, VariableType.Int, false, textPrimitive);
		}

		private void CreateFunctionBlockLibrary(ILibraryController library, DrawingDocument drawing, Type typeLibraryDocument)
		{
			LibraryDocumentBase document = (LibraryDocumentBase)Activator.CreateInstance(typeLibraryDocument);
			document.Info.Title = Resources.FunctionBlock;
			document.BeginInit();

			// All directors share the same builder instance.
			ElementBuilder builder = ElementBuilder.Instance;
			Element[] elements =
			{
				new ElementTriggerRS("RS", CreateDirector(builder, VariableType.Bool, BoolInput("R"), BoolInput("S"))),
				new ElementTriggerSR("SR", CreateDirector(builder, VariableType.Bool, BoolInput("S"), BoolInput("R"))),
				new ElementRTRIG("RTRIG", CreateDirector(builder, VariableType.Bool, BoolInput("I"))),
				new ElementFTRIG("FTRIG", CreateDirector(builder, VariableType.Bool, BoolInput("I"))),
				new ElementDTRIG("DTRIG", CreateDirector(builder, VariableType.Bool, BoolInput("S"), BoolInput("D"), BoolInput("C"), BoolInput("R"))),
				new ElementTimerTP("TP", CreateDirector(builder, VariableType.Bool, BoolInput("I"), IntInput("T", "textPrimitiveT"))),
				new ElementTimerTON("TON", CreateDirector(builder, VariableType.Bool, BoolInput("I"), IntInput("Ton", "textPrimitiveT"))),
				new ElementTimerTOF("TOF", CreateDirector(builder, VariableType.Bool, BoolInput("I"), IntInput("Toff", "textPrimitiveT"))),
				new ElementBLINK("BLINK", CreateDirector(builder, VariableType.Bool, BoolInput("I"), IntInput("Th", "textPrimitiveTh"), IntInput("Tl", "textPrimitiveTl"))),
				new ElementCounterCT("CT", CreateDirector(builder, VariableType.Bool, BoolInput("C"), IntInput("N", "textPrimitiveN"))),
				new ElementCounterCTN("CTN", CreateDirector(builder, VariableType.Int, BoolInput("U"), BoolInput("D"), BoolInput("R"), IntInput("N", "textPrimitiveN"))),
				new ElementCounterCTU("CTU", CreateDirector(builder, VariableType.Bool, BoolInput("C"), BoolInput("R"), IntInput("N", "textPrimitiveN")))
			};
			foreach (Element element in elements)
			{
				element.Inizialize(null);
				DrawingDocument.AddElementToLibrary(document, element, element.Title, drawing);
			}

			document.EndInit();
			document.EventSinkService.NodeRemoving += CancelNodeRemoving;
			_libraryDocuments[NAME_GROUP_FUNCTIONBLOCK] = document;
			AddTabWithIcon(drawing, document, NAME_GROUP_FUNCTIONBLOCK, "ProgramRelayFBD.Resources.fx.ico");
		}

		/// <summary>
		/// The icon is read as a resource from the assembly of the drawing's runtime type. A second
		/// 16x16 icon supplies the small image, and both bitmaps are made before the icons are
		/// disposed.
		/// </summary>
		private void AddTabWithIcon(DrawingDocument drawing, NLibraryDocument document, string groupName, string iconResource)
		{
			using (Stream stream = drawing.GetType().Assembly.GetManifestResourceStream(iconResource))
			{
				using (Icon icon = new Icon(stream))
				using (Icon smallIcon = new Icon(icon, 16, 16))
				{
					_addLibraryComponentTab.AddTabFromDocument(document, groupName, icon.ToBitmap(), smallIcon.ToBitmap());
				}
			}
		}

		/// <summary>
		/// Macro removal is cancelled unless RemoveMacroFromCollection returns true, so a macro
		/// leaves the tab only when the presenter drops it from its collection.
		/// </summary>
		private void CreateMacroesLibrary(DrawingDocument drawing, Type typeLibraryDocument)
		{
			_macroLibraryGroupFactory.OpenLibraryGroup(drawing, _libraryController.LibraryBrowser, typeLibraryDocument,
				args => { args.Cancel = !_libraryController.RemoveMacroFromCollection((NMaster)args.Child); });
		}
	}
}
