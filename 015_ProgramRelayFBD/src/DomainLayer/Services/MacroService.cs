/*
 * Turns a selection of diagram nodes into a reusable macro and swaps it into the drawing.
 * GetMacroBlockTypes and GetInsertableNodes decide which block types and nodes may go into a
 * macro. CreateMacroFromSelectionAsync builds an empty macro with those types and runs a command
 * builder over the nodes. It then initializes nested macro elements and saves the macro. Inside
 * one history transaction it adds the macro to the library, pastes an instance near the old
 * selection and executes the builder's commands.
 */
using System.Collections;
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using Nevron.Dom;
using Nevron.GraphicsCore;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.History;
using Jalmenex.General.Interfaces;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.CommandAction;
using ProgramRelayFBD.DomainLayer.Factories;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.Macroes;
using ProgramRelayFBD.Models;
using ProgramRelayFBD.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ProgramRelayFBD.DomainLayer.Services
{
	public class MacroService
	{
		#region Setter

		/// <summary>
		/// Used only to save the finished macro before an instance of it is placed.
		/// </summary>
		private readonly IDocumentSerializer _serializer;

		private readonly NDrawingView _view;
		/// <summary>
		/// Library document that receives a clone of each new macro element.
		/// </summary>
		private readonly NLibraryDocument _libraryGroup;
		/// <summary>
		/// Device description for macros: it seeds empty macros, and its FunctionBlock entries
		/// limit which blocks a macro may hold.
		/// </summary>
		private readonly DeviceDescription _macroDescription;
		private readonly IListMacroes _macroContainer;

		#endregion

		public MacroService(NDrawingView view, IDocumentSerializer serializer,
			NLibraryDocument libraryGroup, DeviceDescription macroDescription, IListMacroes container)
		{
			_serializer = serializer;

			_view = view;
			_libraryGroup = libraryGroup;
			_macroDescription = macroDescription;
			_macroContainer = container;
		}

		#region Public methods

		/// <summary>
		/// Example: document types {A, ProgramRelayFBD.F1, ProgramRelayFBD.F2}, device function
		/// blocks {F1, F2} and macro function blocks {F1} give {A, ProgramRelayFBD.F1}.
		/// </summary>
		public IEnumerable<string> GetMacroBlockTypes()
		{
			// Throws for any view document that is not a DrawingDocument.
			if (!(this._view.Document is DrawingDocument document))
			{
				throw new InvalidOperationException("document");
			}

			IEnumerable<string> result = document.ListTypesWithIdentificator.Select(item => item.Key);
			// When the open document is itself a macro, its own type list is returned unfiltered.
			if (document is Macro)
			{
				return result;
			}

			// The prefix makes these names comparable with the keys of ListTypesWithIdentificator
			// in the Except below.
			List<string> blocksList = document.DeviceDescription.listElements.Where(item =>
					item.NameGroup.Equals("FunctionBlock",
						StringComparison.InvariantCultureIgnoreCase))
				.Select(item => "ProgramRelayFBD." + item.NameType)
				.ToList();

			IEnumerable<string> blockMacroList = _macroDescription.listElements.Where(item =>
					item.NameGroup.Equals("FunctionBlock",
						StringComparison.InvariantCultureIgnoreCase))
				.Select(item => "ProgramRelayFBD." + item.NameType)
				.Intersect(blocksList);

			// All device function blocks are dropped, and only those also in the macro description
			// are added back; other types pass through unchanged.
			return result.Except(blocksList).Concat(blockMacroList);
		}

		public NNodeList GetInsertableNodes(IEnumerable<INNode> nodes, IEnumerable<string> elementBlockTypeNames)
		{
			// The input is materialized once, because it is read here and again by
			// GetValidFbElements.
			List<INNode> all = nodes.ToList();
			List<INNode> pastList = all.Where(IsPastingToMacro).ToList();

			// удаляем не подходящие FB
			foreach (var element in pastList.OfType<ElementBlock>()
										.Where(b => !elementBlockTypeNames.Contains(b.NameType)).ToList())
			{
				// Candidates are collected with ToList first, so removing from pastList does not
				// change the sequence being enumerated.
				pastList.Remove(element);
			}

			// удаляем не подходящие переменные
			foreach (var element in pastList.OfType<ElementVariable>()
				.Where(v => v.GetVariableDescriptors().Any(d => d is ServiceVariableInfo)).ToList())
			{
				pastList.Remove(element);
			}

			// Load-FB elements rejected by IsPastingToMacro come back here when their referenced
			// element is in the unfiltered list.
			pastList.AddRange(GetValidFbElements(all));

			return new NNodeList(pastList);
		}
		
		/// <summary>
		/// Может ли на макрос быть вставлен Node
		/// </summary>
		/// <param name="node">Узел</param>
		/// <returns>Да или нет</returns>
		private static bool IsPastingToMacro(INNode node)
		{
			// связи - перевариваются, логика - перевариваются
			// - протоколы не перевариваются
			if (node is ElementNetReading || node is BaseElementInput || node is BaseElementOutput ||
				node is NRoutableConnector || node is ElementLoadFB)
			{
				// Inputs, outputs, net readings, connectors and load-FB elements are not copied
				// directly.
				return false;
			}

			return true;
		}

		private IEnumerable<INNode> GetValidFbElements(ICollection<INNode> nodes)
		{
			// Scans the whole active layer, not only the given nodes; the sequence is lazy and
			// runs when AddRange enumerates it.
			foreach (var element in _view.Document.ActiveLayer.Nodes.OfType<ElementLoadFB>())
			{
				if (!(element.Property is ElementLoadFB.PropertyElementLoadFB propertyMemory))
				{
					// A load-FB element with any other property type aborts the whole enumeration.
					throw new InvalidOperationException(nameof(ElementLoadFB.PropertyElementLoadFB));
				}

				var memoryReference = propertyMemory.ReferenceToElement;
				// Elements whose reference is unset or points outside the given nodes are skipped.
				if (memoryReference == null || !nodes.Contains(memoryReference))
				{
					continue;
				}

				yield return element;
			}
		}

		public async Task CreateMacroFromSelectionAsync(NNodeList nodes, IEnumerable<string> blockTypes,
			IProgressHost<int> progress, string name)
		{
			DrawingDocument document = (DrawingDocument) this._view.Document;
			try
			{
				((WarningElementService)document.GetServiceOfType(typeof(WarningElementService))).CommitElements();

				// BeginInit is paired with EndInit in the outer finally, so the view leaves init
				// mode even if a step throws.
				this._view.BeginInit();
				this._view.Selection.DeselectAll();

				// Passed to the builder and later read by InitializeMacroElements, which looks up
				// an element's UniqueId to find the Guid of its counterpart inside the macro.
				Hashtable elementMapDictionary = new Hashtable();
				Macro macro = CreateMacro(blockTypes, name);

				// Command
				MacroFromNodesCommandsBuilder builder = new MacroFromNodesCommandsBuilder(nodes, macro, elementMapDictionary);
				// Steps run in this order: variables, nodes, variable links, then inputs and
				// outputs. The returned commands run only after the macro element is pasted.
				var commands = builder
					.AddVariables(progress).PasteNodes(progress).RestoreVariableLinks(progress)
					.CreateInputsOutputs(progress).GetResult();

				macro.SizeToContent(new NSizeF(20f, 100f), new NMargins(0F));
				macro.ResizeDocument(true);

				// Nested macro elements are initialized before the macro is saved.
				await InitializeMacroElements(nodes.OfType<ElementMacro>(), elementMapDictionary, macro, progress)
					.ConfigureAwait(true);

				progress.Reset(Resources.SavingMacro, 1);
				await this._serializer.SaveMacroAsync(macro).ConfigureAwait(true);
				progress.Report(1);

				// Placement and command execution run with compiling paused, inside one history
				// transaction.
				await document.PauseCompilingServiceAsync(async () =>
				{
					HistoryManager historyService =
						(HistoryManager)document.GetServiceOfType(typeof(Jalmenex.ExternalInterfaces.HistoryManager));
					historyService.StartTransaction(new GroupAction("MacroFromSelection", document));
					try
					{
						progress.Reset(Resources.PastingMacro, 1);

						// Новый макрос
						ElementMacro newMacro = ElementMacro.Create(macro);
						newMacro.Inizialize(null);

						// The library receives a clone, while newMacro itself is pasted into the
						// document.
						DrawingDocument.AddElementToLibrary(this._libraryGroup, (ElementMacro)newMacro.Clone(), newMacro.Title, document);
						await PasteElementMacroToDocument(document, newMacro, nodes.GetBounds(), historyService)
							.ConfigureAwait(true);

						progress.Report(1);

						// Each command gets the document and the placed macro element.
						foreach (IReplaceLogicWithMacroCommand command in commands)
						{
							command.Excecute(document, newMacro, progress);
						}

						this._view.ScrollClientAndSelectNode(newMacro.UniqueId);
					}
					catch (Exception)
					{
						// A failure rolls back the recorded actions, and the exception is
						// rethrown.
						historyService.Rollback();
						throw;
					}
					finally
					{
						historyService.Commit();
					}
				}).ConfigureAwait(true);
			}
			finally
			{
				// Runs on success or failure: ends init, refreshes all views and flags the program
				// for update.
				this._view.EndInit();
				document.SmartRefreshAllViews();
				document.SetNeedUpdateProgram();
			}
		}

		public async Task InitializeMacroElements(IEnumerable<ElementMacro> elements,
			Hashtable elementMapDictionary, Macro macro, IProgressHost<int> progress)
		{
			List<ElementMacro> list = elements.ToList();
			// The bar counts one step per nested macro element and is advanced before each
			// element, so it reports 1 through Count.
			progress.Reset(Resources.ElementInitialization, list.Count);
			foreach (var currentElement in list)
			{
				progress.Report(progress.Value + 1);
				// An element without a map entry makes this unboxing throw.
				Guid origianlKey = (Guid)elementMapDictionary[currentElement.UniqueId];
				var oldMacro = (ElementMacro)macro.ActiveLayer.GetChildFromUniqueId(origianlKey);

				// The copy inside the macro is inserted first, then takes the properties of the
				// source element.
				await oldMacro.OnInsertedAsync();
				oldMacro.CopyProperties(currentElement);
			}
		}
		
		private static async Task PasteElementMacroToDocument(DrawingDocument document, ElementMacro elementMacro, NRectangleF bounds, HistoryManager historyService)
		{
			// Code to insert the macro int the active document
			(document).EventSinkService.Pause();
			// Event sinks stay paused during placement and are resumed in finally.
			try
			{
				NDrawingView mainView = document.GetMainView();

				// вставка элемента в сохраняемое место
				elementMacro.Location = new NPointF(
					Math.Max(bounds.Center.X - elementMacro.Width / 2f, elementMacro.GetRectMove(document).X),
					Math.Max(bounds.Center.Y - elementMacro.Height / 2f, elementMacro.GetRectMove(document).Y));

				// The location centers the element on the old selection, but not above or left of
				// GetRectMove. For example, center (300,200) and size 100x60 give (250,170). If
				// the element still sticks out, the document grows.
				if (!document.Bounds.Contains(elementMacro.Bounds))
				{
					// Width grows by the overflow plus 10, so a right edge at 1030 against 1000
					// adds 40. Height grows by the exact overflow.
					float deltaX = elementMacro.Bounds.Right - document.Bounds.Right;
					if (deltaX > 0)
					{
						document.Width += deltaX + 10;
						document.ResizeDocument(true);
					}

					float deltaY = elementMacro.Bounds.Bottom - document.Bounds.Bottom;
					if (deltaY > 0)
					{
						document.Height += deltaY;
					}
				}

				// The element is added, aligned to the grid and notified, and only then recorded
				// in history.
				document.ActiveLayer.AddChild(elementMacro);
				mainView.AlignToGrid(new NNodeList(new[] {elementMacro}));
				await elementMacro.OnInsertedAsync();
				historyService.Record(new InsertElementAction(elementMacro, document.ActiveLayer));
			}
			finally
			{
				(document).EventSinkService.Resume();
			}
		}
		
		private ProgramRelayFBD.Macroes.Macro CreateMacro(IEnumerable<string> blockTypes, string name)
		{
			Macroes.Macro newMacro = 
				MacroFactory.Instance.CreateEmptyMacro(this._macroDescription, this._macroContainer);
			newMacro.MetaData.Name = name;

			// Устанавливаем доступные FB
			newMacro.Bounds = new NRectangleF(0, 0, newMacro.Width, newMacro.Height);
			// Types already present keep their entries; only missing keys get an empty
			// SortedDictionary, so duplicates in blockTypes are harmless.
			foreach (string key in blockTypes)
			{
				if (!newMacro.ListTypesWithIdentificator.ContainsKey(key))
				{
					newMacro.ListTypesWithIdentificator[key] = new SortedDictionary<int, Element>();
				}
			}

			return newMacro;
		}
		#endregion
	}
}
