/*
 * Turns a selection of diagram nodes into a macro and places it back into the document. First it
 * finds the block types the document allows for macros and keeps only the insertable selected
 * nodes. Inside a progress form it builds an empty macro and runs a builder chain that yields a
 * list of commands. The macro is then sized and saved, wrapped in an ElementMacro, added to the
 * library group and pasted near the selection. This happens in one history transaction while
 * compiling is paused, and then the collected commands run against the placed element. Views are
 * refreshed and the program is flagged for update even when a step throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Nevron.Diagram;
using Nevron.Dom;
using Nevron.GraphicsCore;
using Ninject;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.History;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.Interfaces;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Commands;
using ProgramRelayFBD.DomainLayer.Factories;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.DomainLayer.Macroes;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.DomainLayer.Services;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.Macroes;
using ProgramRelayFBD.Presenters;
using Resources = ProgramRelayFBD.Properties.Resources;

namespace ProgramRelayFBD.ApplicationLayer.Services
{
    public class GenerateMacroFromSelectionService : IGenerateMacroFromSelectionService
    {
        private readonly DomainLayer.Interfaces.IDocumentSerializer _serializer;
        private readonly NDrawingDocument _document;
        private readonly DeviceDescription _macroDescription;
        private readonly IInitializeElementService _deserializedElementService;
        private readonly GetAllowedTypeNamesForMacroCreatingService _getMacroElementAvailableTypes;
        private readonly GetInsertableNodesService _getInsertableNodes;
        private readonly ICommandAsyncProcessor<HyperLinkCommand> _scrollToElementProcessor;

        public GenerateMacroFromSelectionService(NDrawingDocument document, DomainLayer.Interfaces.IDocumentSerializer serializer, DeviceDescription macroDescription,
            IInitializeElementService deserializedElementService, GetAllowedTypeNamesForMacroCreatingService getMacroElementAvailableTypes,
            ICommandAsyncProcessor<HyperLinkCommand> scrollToElementProcessor)
        {
            _serializer = serializer;
            _document = document;
            _macroDescription = macroDescription;
            _deserializedElementService = deserializedElementService;
            _getMacroElementAvailableTypes = getMacroElementAvailableTypes;
            _scrollToElementProcessor = scrollToElementProcessor;
            _getInsertableNodes = new GetInsertableNodesService();
        }

        public async Task GenerateMacroFromSelection(IEnumerable<INNode> selectionNodes, string name, NLibraryDocument libraryGroup, ProgressViewModel model, IDrawingViewPresenter drawingViewPresenter,
            string groupName, string typeNamespace, ISchemeView schemeView)
        {
            // The injected document must really be a DrawingDocument; any other NDrawingDocument
            // subtype makes this cast throw.
            var document = (DrawingDocument) _document;
            // The list is built once and used twice: to filter the selection and to seed the
            // macro's per-type dictionary.
            var blockTypes = _getMacroElementAvailableTypes.GetByDocument(document, groupName, typeNamespace).ToList();
            // This runs before the try block, so an exception here skips the view refresh in
            // finally.
            var nodes = _getInsertableNodes.GetByTypes(blockTypes, selectionNodes, document);

            try
            {
                await drawingViewPresenter.ShowProgressForm(model, Resources.CopyToClipboard, async () =>
                {
                    ((WarningElementService)document.GetServiceOfType(typeof(WarningElementService))).CommitElements();

                    var macro = CreateMacro(blockTypes, name);

                    // The steps run in the listed order on one builder: variables, then nodes,
                    // then link restoration, then inputs and outputs. GetResultAsync yields
                    // commands that are run only later, once the ElementMacro exists in the
                    // document.
                    var commands = await MacroFromNodesCommandsBuilderAsync.AsAsync(new MacroFromNodesCommandsBuilder(nodes, macro, _deserializedElementService, model, document.ManagerInfoVariables))
                        .RunAsync(item => item.AddVariables())
                        .RunAsync(item => item.PasteNodes())
                        .RunAsync(item => item.RestoreElementLinks())
                        .RunAsync(item => item.CreateInputsOutputs())
                        .RunAsync(item => item.GetResultAsync())
                        .WithAggregatedExceptions();

                    // The macro is fitted to its content and its document resized before saving,
                    // so the saved file carries the final dimensions.
                    macro.SizeToContent(new NSizeF(20, 100), new NMargins(0));
                    macro.ResizeDocument(true);

                    // Each phase resets the shared progress model to a single step and reports it
                    // when done.
                    model.Reset(Resources.SavingMacro, 1);
                    await _serializer.SaveMacroAsync(macro);
                    model.Report(1);

                    await document.PauseCompilingServiceAsync(async () =>
                    {
                        var history = (HistoryManager)document.GetServiceOfType(typeof(HistoryManager));
                        // All library and document changes below are grouped under one history
                        // action, so they undo as one unit.
                        history.StartTransaction(new GroupAction("MacroFromSelection", document));
                        try
                        {
                            model.Reset(Resources.PastingMacro, 1);
                            var elementMacro = ElementMacro.Create(macro);
                            elementMacro.Initialize(null);
                            // The library gets a clone, while the original instance is the one
                            // pasted into the document, so the two are separate objects.
                            DrawingDocument.AddElementToLibrary(libraryGroup, (ElementMacro) elementMacro.Clone(), elementMacro.Title, document);
                            PasteElementMacroToDocument(document, elementMacro, nodes.GetBounds(), drawingViewPresenter, schemeView);
                            model.Report(1);

                            foreach (var command in commands)
                            {
                                // The commands run only after pasting because each one needs the
                                // placed elementMacro.
                                command.Excecute(document, elementMacro, model);
                            }

                            await _scrollToElementProcessor.Handle(new ScrollToElementCommand(elementMacro));
                        }
                        catch (Exception)
                        {
                            // On any failure the transaction is rolled back before the exception
                            // is rethrown to the progress form.
                            history.Rollback();
                            throw;
                        }
                        finally
                        {
                            history.Commit();
                        }
                    });
                });
            }
            finally
            {
                // This runs whether or not the macro was created, so views are redrawn and the
                // program is marked for rebuilding either way.
                document.SmartRefreshAllViews();
                document.SetNeedUpdateProgram();
            }
        }

        /// <summary>
        /// Centers the element on the selection bounds but never above or to the left of the
        /// position from GetRectMove. Example: with a selection center of (300,200), an element of
        /// 100×60 and a rect at (50,50), the location is (250,170). With a rect X of 280, the X
        /// becomes 280.
        /// </summary>
        private static void PasteElementMacroToDocument(DrawingDocument document, ElementMacro elementMacro, NRectangleF bounds, IDrawingViewPresenter drawingViewPresenter,
            ISchemeView schemeView)
        {
            var macrorect = elementMacro.GetRectMove(document);

            elementMacro.Location = new NPointF(
                Math.Max(bounds.Center.X - elementMacro.Width / 2, macrorect.X),
                Math.Max(bounds.Center.Y - elementMacro.Height / 2, macrorect.Y));

            // Overflow to the right widens the document by the overflow plus 10 and calls
            // ResizeDocument. Example: element right 820, document right 800, width grows by 30.
            // Overflow at the bottom grows Height by the exact amount only.
            if (!document.Bounds.Contains(elementMacro.Bounds))
            {
                float right = elementMacro.Bounds.Right - document.Bounds.Right;

                if (right > 0)
                {
                    document.Width += right + 10.0f;
                    document.ResizeDocument(true);
                }

                float bottom = elementMacro.Bounds.Bottom - document.Bounds.Bottom;

                if (bottom > 0)
                {
                    document.Height += bottom;
                }
            }

            // The element is aligned to the grid after it is added, so its final position may move
            // slightly from the one computed above.
            document.ActiveLayer.AddChild(elementMacro);
            drawingViewPresenter.AlignToGrid(new NNodeList(new[] { elementMacro }), schemeView);
        }

        /// <summary>
        /// Creates an empty macro from the device description, names it and sets its bounds at the
        /// origin with its own size. Each allowed block type gets an empty int-keyed
        /// SortedDictionary, but only when missing, so duplicate types in blockTypes leave the
        /// first entry in place.
        /// </summary>
        private Macro CreateMacro(IEnumerable<string> blockTypes, string name)
        {
            var macro = MacroFactory.Instance.CreateEmptyMacro(_macroDescription);
            macro.MetaData.Name = name;
            macro.Bounds = new NRectangleF(0, 0, macro.Width, macro.Height);

            foreach (var type in blockTypes)
            {
                if (!macro.ListTypesWithIdentificator.ContainsKey(type))
                {
                    macro.ListTypesWithIdentificator[type] = new SortedDictionary<int, Element>();
                }
            }

            return macro;
        }
    }
}
