/*
 * Turns a selection of diagram nodes into a reusable macro and puts it back into the current
 * drawing. GetMacroBlockTypes and GetInsertableNodes decide which block types and nodes may go
 * into the macro. CreateMacroFromSelectionAsync then creates an empty Macro registered for those
 * types and runs a builder that copies the nodes into it. It saves the macro through the
 * serializer and inserts an ElementMacro into the drawing inside one history transaction,
 * replaying the builder's commands on it. The view stays in BeginInit for the whole run, and the
 * drawing is refreshed and flagged for a program update even when a step fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Nevron.Dom;
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using Nevron.GraphicsCore;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.History;
using Jalmenex.General;
using Jalmenex.General.Interfaces;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.CommandAction;
using ProgramRelayFBD.DomainLayer.Factories;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.Macroes;
using ProgramRelayFBD.Models;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.DomainLayer.SchemeModels
{
    public class MacroService
    {
        private readonly IDocumentSerializer _serializer;
        private readonly NDrawingView _view;
        private readonly NLibraryDocument _libraryGroup;
        /// <summary>
        /// Device description used for every new macro; its FunctionBlock entries also limit which
        /// function block types a non-macro drawing passes on.
        /// </summary>
        private readonly DeviceDescription _macroDescription;
        private readonly IInitializeElementService _deserializedElementService;

        public MacroService(NDrawingView view, IDocumentSerializer serializer, NLibraryDocument libraryGroup, DeviceDescription macroDescription, IInitializeElementService deserializedElementService)
        {
            _serializer = serializer;
            _view = view;
            _libraryGroup = libraryGroup;
            _macroDescription = macroDescription;
            _deserializedElementService = deserializedElementService;
        }

        #region MacroManualView

        /// <summary>
        /// Returns the type keys of the drawing's ListTypesWithIdentificator. A Macro drawing
        /// returns all of its keys. For any other drawing, the FunctionBlock types of the drawing's
        /// own device description are removed, and only those also listed in the macro description
        /// are added back.
        /// </summary>
        public IEnumerable<string> GetMacroBlockTypes()
        {
            var document = _view.Document as DrawingDocument;
            if (document == null)
            {
                // Only a DrawingDocument has the type registry and device description that the
                // filtering needs.
                throw new InvalidOperationException("document");
            }

            var blockTypes = document.ListTypesWithIdentificator.Select(item => item.Key);

            if (document is Macro)
            {
                return blockTypes;
            }

            var notSaveTypes = document.DeviceDescription.listElements
                .Where(item => item.NameGroup.Equals("FunctionBlock", StringComparison.InvariantCultureIgnoreCase))
                .Select(item => $"ProgramRelayFBD.{item.NameType}")
                .ToList();

            var getSelectedBlockTypes = _macroDescription.listElements
                .Where(item => item.NameGroup.Equals("FunctionBlock", StringComparison.InvariantCultureIgnoreCase))
                .Select(item => $"ProgramRelayFBD.{item.NameType}")
                .Intersect(notSaveTypes);
            // Traced: drawing keys {A, FB1, FB2}, drawing FB types {FB1, FB2}, macro FB types
            // {FB2, FB3} gives {A, FB2}. Intersected types come from the descriptions, so one is
            // returned even when the drawing never used it. The sequence is lazy and is evaluated
            // again on each enumeration.
            var typeCollection = blockTypes.Except(notSaveTypes).Concat(getSelectedBlockTypes);
            return typeCollection;
        }

        /// <summary>
        /// Keeps only nodes a macro may hold. It first drops the kinds rejected by
        /// IsPastingToMacro, then blocks whose NameType is not among the given names, then
        /// variables that carry a ServiceVariableInfo descriptor. Finally it adds back load-FB
        /// elements that refer to one of the passed nodes.
        /// </summary>
        public NNodeList GetInsertableNodes(IEnumerable<INNode> nodes, IEnumerable<string> elementBlockTypeNames)
        {
            var list = nodes.ToList();
            List<INNode> nodesAvailableForMacro = list.Where(IsPastingToMacro).ToList();
            var notInDeviceDescriptionElements = nodesAvailableForMacro.OfType<ElementBlock>().Where(b => !elementBlockTypeNames.Contains(b.NameType)).ToList();
            foreach (ElementBlock element in notInDeviceDescriptionElements)
            {
                nodesAvailableForMacro.Remove(element);
            }

            var deviceInfoElements = nodesAvailableForMacro.OfType<ElementVariable>().Where(v=>v.GetVariableDescriptors().Any(d=>d is ServiceVariableInfo)).ToList();
            foreach (ElementVariable element in deviceInfoElements)
            {
                nodesAvailableForMacro.Remove(element);
            }
            // GetValidFbElements gets the unfiltered list, so a load FB is kept when its
            // referenced element was passed in, even if that element was removed above. The load
            // FBs come from the active layer, not from the passed nodes.
            nodesAvailableForMacro.AddRange(GetValidFbElements(list));

            return new NNodeList(nodesAvailableForMacro);
        }

        private static bool IsPastingToMacro(INNode node)
        {
            return !(node is ElementNetReading) &&
                   !(node is BaseElementInput) &&
                   !(node is BaseElementOutput) &&
                   !(node is NRoutableConnector) &&
                   !(node is ElementLoadFB) &&
                   !(node is StFunctionElement);
        }

        /// <summary>
        /// Runs lazily, but AddRange enumerates it at once, so a load FB whose Property has the
        /// wrong type throws from inside GetInsertableNodes.
        /// </summary>
        private IEnumerable<INNode> GetValidFbElements(ICollection<INNode> nodes)
        {
            foreach (var fb in _view.Document.ActiveLayer.Nodes.OfType<ElementLoadFB>())
            {
                if (!(fb.Property is ElementLoadFB.PropertyElementLoadFB savedFbProperty))
                {
                    throw new InvalidOperationException("PropertyElementLoadFB");
                }
                var savedElement = savedFbProperty.ReferenceToElement;
                if (savedElement == null || !nodes.Contains(savedElement))
                {
                    continue;
                }
                
                yield return fb;
            }
        }
        #endregion

        /// <summary>
        /// Order matters: pending warning edits are committed first, and the builder steps run in
        /// sequence (variables, nodes, variable links, inputs/outputs). The commands they return
        /// are run only after the ElementMacro has been pasted, because they take that element as
        /// an argument.
        /// </summary>
        public async Task CreateMacroFromSelectionAsync(NNodeList nodes, IEnumerable<string> blockTypes, IProgressHost<int> progress, string name)
        {
            var document = (DrawingDocument)_view.Document;
            try
            {
                var warningEditService = (WarningElementService)document.GetServiceOfType(typeof(WarningElementService));
                warningEditService.CommitElements();

                _view.BeginInit();
                _view.Selection.DeselectAll();

                var macro = CreateMacro(blockTypes, name);
                var commands = await MacroFromNodesCommandsBuilderAsync.AsAsync(
                        new MacroFromNodesCommandsBuilder(nodes, macro, _deserializedElementService, progress))
                    .RunAsync(item => item.AddVariables())
                    .RunAsync(item => item.PasteNodes())
                    .RunAsync(item => item.RestoreVariableLinks())
                    .RunAsync(item => item.CreateInputsOutputs())
                    .RunAsync(item => item.GetResultAsync())
                    .WithAggregatedExceptions();

                // The macro is fitted to its contents before saving, so the saved macro and the
                // element created from it share that size.
                macro.SizeToContent(new NSizeF(20, 100), new NMargins(0));
                macro.ResizeDocument(true);

                progress.Reset(Resources.SavingMacro, 1);
                await _serializer.SaveMacroAsync(macro);
                progress.Report(1);

                // Compiling is paused while the drawing is changed. The paste and every replayed
                // command are grouped under one MacroFromSelection history action.
                await document.PauseCompilingServiceAsync(async () =>
                {
                    var historyManager = (HistoryManager)document.GetServiceOfType(typeof(HistoryManager));
                    historyManager.StartTransaction(new GroupAction("MacroFromSelection", document));
                    try
                    {
                        progress.Reset(Resources.PastingMacro, 1);

                        var elementMacro = ElementMacro.Create(macro);

                        elementMacro.Inizialize(null);
                        // The library receives a clone, so the element placed on the diagram is a
                        // different instance from the library entry.
                        DrawingDocument.AddElementToLibrary(_libraryGroup, (ElementMacro)elementMacro.Clone(), elementMacro.Title, document);

                        await PasteElementMacroToDocument(document, elementMacro, nodes.GetBounds(), historyManager);

                        progress.Report(1);

                        foreach (var command in commands)
                        {
                            command.Excecute(document, elementMacro, progress);
                        }

                        // Scrolls to the new element by its UniqueId once all commands have run.
                        _view.ScrollClientAndSelectNode(elementMacro.UniqueId);
                    }
                    catch (Exception)
                    {
                        historyManager.Rollback();
                        throw;
                    }
                    finally
                    {
                        historyManager.Commit();
                    }
                });
            }
            finally
            {
                // Runs even when building, saving or pasting throws, so the view always leaves
                // init mode.
                _view.EndInit();
                document.SmartRefreshAllViews();
                document.SetNeedUpdateProgram();
            }
        }

        /// <summary>
        /// Centres the macro on the selection bounds but never left of or above the point from
        /// GetRectMove. Traced: centre (300, 200), macro 100×60, point (50, 40) gives location
        /// (250, 170). The drawing then grows by any overflow past its right edge plus 10 and by
        /// any overflow past its bottom edge. The event sink is paused for the whole insertion and
        /// resumed in finally.
        /// </summary>
        private async Task PasteElementMacroToDocument(DrawingDocument document, ElementMacro elementMacro, NRectangleF bounds, HistoryManager historyService)
        {
            try
            {
                document.EventSinkService.Pause();
                var mainView = document.GetMainView();
                var documentSize = elementMacro.GetRectMove(document);
                elementMacro.Location = new NPointF(Math.Max(bounds.Center.X - elementMacro.Width / 2, documentSize.X), Math.Max(bounds.Center.Y - elementMacro.Height / 2, documentSize.Y));
                if (!document.Bounds.Contains(elementMacro.Bounds))
                {
                    var width = elementMacro.Bounds.Right - document.Bounds.Right;
                    if (width > 0)
                    {
                        document.Width += width + 10;
                        document.ResizeDocument(true);
                    }
                    var height = elementMacro.Bounds.Bottom - document.Bounds.Bottom;
                    if (height > 0)
                    {
                        document.Height += height;
                    }
                }
                document.ActiveLayer.AddChild(elementMacro);
                mainView.AlignToGrid(new NNodeList(new[] { elementMacro }));
                await elementMacro.OnInsertedElement(_deserializedElementService);
                // The insertion is recorded into the transaction the caller opened, after the
                // element has been added and its insert handling has run.
                historyService.Record(new InsertElementAction(elementMacro, document.ActiveLayer));
            }
            finally
            {
                document.EventSinkService.Resume();
            }
        }

        /// <summary>
        /// Builds an empty macro from the macro description, sets its name and puts its bounds at
        /// the origin with its current size. It adds an empty SortedDictionary for each requested
        /// block type not yet registered; existing entries and duplicate names are left as they
        /// are.
        /// </summary>
        private Macro CreateMacro(IEnumerable<string> blockTypes, string name)
        {
            var macro = MacroFactory.Instance.CreateEmptyMacro(_macroDescription);
            macro.MetaData.Name = name;
            macro.Bounds = new NRectangleF(0, 0, macro.Width, macro.Height);
            foreach (var blockType in blockTypes)
            {
                if (!macro.ListTypesWithIdentificator.ContainsKey(blockType))
                {
                    macro.ListTypesWithIdentificator[blockType] = new SortedDictionary<int, Element>();
                }
            }
            return macro;
        }
    }
}
