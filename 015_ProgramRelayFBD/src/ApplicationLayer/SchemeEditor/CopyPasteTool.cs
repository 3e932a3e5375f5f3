/*
 * Keeps an on/off switch for copy and paste in the scheme editor and implements both directions.
 * Copying first stores the current scheme and every macro its selected macro blocks reach into the
 * repository it is given. It then exports the ST functions and function blocks those blocks use,
 * together with their nested elements, gathers variable ids and block links, and hands all of this
 * to the presenter, which puts it on the clipboard. Pasting delegates to the paste service
 * registered on the target scheme under a progress form. It then refreshes the selected elements,
 * marks the program for rebuilding and reports the non-empty error texts in one popup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ProgrammableRelay;
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using ProgramRelayFBD.ApplicationLayer.DeviceSettings.BoundaryObjects;
using ProgramRelayFBD.ApplicationLayer.Interfaces;
using ProgramRelayFBD.ApplicationLayer.ST.Exporting;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.DomainLayer.ST;
using ProgramRelayFBD.Macroes;
using ProgramRelayFBD.Presenters;
using ProgramRelayFBD.Properties;
using IPasteService = ProgramRelayFBD.DomainLayer.Services.PasteToDiagram.IPasteService;

namespace ProgramRelayFBD.ApplicationLayer.SchemeEditor
{
    /// <summary>
    /// Copies the selection of a scheme to the clipboard, with the scheme it comes from, the macros
    /// and ST components its blocks use and the variables they refer to, and pastes the clipboard
    /// into a scheme through the paste service of that scheme.
    /// </summary>
    public sealed class CopyPasteTool
    {
        /// <summary>
        /// Refreshes how elements look once a paste has finished.
        /// </summary>
        private readonly VisualyUpdateElementsService _updateElementsService;
        private readonly IClipboardTool _clipboardTool;
        /// <summary>
        /// Source that macros are loaded from; this is separate from the repository passed to
        /// CopyFromDocument, which receives the copies.
        /// </summary>
        private readonly IDrawingDocumentRepository _drawingDocumentRepo;
        private readonly IExportStProgramElementToClipboardService _exportStComponentsService;
        private readonly IFunctionRepository _functionRepo;
        private readonly IFunctionBlockRepository _functionBlockRepo;
        /// <summary>
        /// Shared gate for CanCopy and CanPaste: Disable blocks both until Enable is called. The
        /// gate starts enabled.
        /// </summary>
        private bool _enabled = true;

        public CopyPasteTool(VisualyUpdateElementsService updateElementsService, IClipboardTool clipboardTool,
            IDrawingDocumentRepository drawingDocumentRepo, IExportStProgramElementToClipboardService exportStComponentsService,
            IFunctionRepository functionRepo, IFunctionBlockRepository functionBlockRepo)
        {
            _updateElementsService = updateElementsService ?? throw new ArgumentNullException(nameof(updateElementsService));
            _clipboardTool = clipboardTool ?? throw new ArgumentNullException(nameof(clipboardTool));
            _drawingDocumentRepo = drawingDocumentRepo ?? throw new ArgumentNullException(nameof(drawingDocumentRepo));
            _exportStComponentsService = exportStComponentsService;
            _functionRepo = functionRepo;
            _functionBlockRepo = functionBlockRepo;
        }

        public bool CanCopy() => _enabled;

        /// <summary>
        /// Paste also needs data on the clipboard, while copy needs only the gate.
        /// </summary>
        public bool CanPaste() => _enabled && _clipboardTool.ContainsData();

        public void Enable() => _enabled = true;

        public void Disable() => _enabled = false;

        /// <summary>
        /// The selected blocks, the connectors between them and the comments go to the clipboard.
        /// </summary>
        public async Task CopyFromDocument(NSelection selection, NDrawingDocument document, IFormView viewForm,
            IDrawingDocumentRepository repository, IDrawingViewPresenter presenter)
        {
            var drawing = (DrawingDocument)document;
            var elements = selection.Nodes.OfType<Element>().ToList();
            var elementIds = new HashSet<Guid>(elements.Select(item => item.UniqueId));
            // Copying stops only when there are neither elements nor text shapes, so a selection
            // of comments alone still goes ahead.
            if (elementIds.Count == 0 && !selection.Nodes.OfType<NTextShape>().Any())
                return;

            // A connector is copied only when both of its ends are attached and both are selected
            // elements, so a connector from a selected block to an unselected one is left behind.
            var connectors = drawing.ActiveLayer.Nodes.OfType<Connector>()
                .Where(item => item.FromShape != null && item.ToShape != null
                    && elementIds.Contains(item.FromShape.UniqueId) && elementIds.Contains(item.ToShape.UniqueId));
            // Ids of the blocks, the inner connectors and the text shapes, in that order, form the
            // copied set given to the presenter.
            var copiedIds = elementIds
                .Concat(connectors.Select(item => item.UniqueId))
                .Concat(selection.Nodes.OfType<NTextShape>().Select(item => item.UniqueId))
                .ToList();

            // The scheme itself is stored in the target repository first, and the macros it uses
            // follow.
            await repository.Store(drawing);
            // Each macro block contributes itself and its child macro blocks. A macro id equal to
            // the scheme's own id is skipped, because that scheme was just stored, and Distinct
            // stores each macro only once. For example, blocks A and B that both use macro M,
            // which has child N, yield M and N once each.
            var macroIds = elements.OfType<ElementMacro>()
                .SelectMany(item => new[] { item }.Concat(item.GetChildElementMacros()))
                .Select(item => item.UniqueIdMacro)
                .Where(item => item != drawing.UniqueId)
                .Distinct();
            foreach (var macroId in macroIds)
            {
                // A macro the source repository no longer holds is skipped without any report.
                var macro = await _drawingDocumentRepo.LoadMacroByUniqueId(macroId);
                if (macro != null)
                    await repository.Store(macro);
            }

            // For each distinct function id still in the repository, the group sent to export is
            // that id followed by its nested functions; ids the repository lacks are dropped.
            // Function blocks are grouped the same way with their nested elements.
            var stComponents = await _exportStComponentsService.Export(new ExportToClipboardRequest(
                elements.OfType<StFunctionElement>().Select(item => item.FunctionUId).Distinct()
                    .Where(id => _functionRepo.Contains(id))
                    .Select(id => new[] { id }.Concat(_functionRepo.LoadNestedFunctionsByUniqueId(id))),
                elements.OfType<StFunctionBlockElement>().Select(item => item.FunctionBlockUId).Distinct()
                    .Where(id => _functionBlockRepo.Contains(id))
                    .Select(id => new[] { id }.Concat(_functionBlockRepo.LoadNestedElementsByUniqueId(id)))));

            // Only descriptors that are BaseVariableInfo give ids, and duplicates across elements
            // collapse to one.
            var variableIds = elements.OfType<IVariableDescriptorContainer>()
                .SelectMany(item => item.GetVariableDescriptors())
                .OfType<BaseVariableInfo>()
                .Select(item => item.UniqueId)
                .Distinct();
            // Each pair is a selected element and one element it links to; the pairs are split
            // into two parallel sequences, so the i-th From matches the i-th To.
            var links = elements.SelectMany(item => item.GetLinkedElements().Select(linked => (From: item.UniqueId, To: linked.UniqueId))).ToList();

            presenter.SetDataToClipboard(repository, stComponents.FunctionsData, stComponents.FunctionBlocksData, copiedIds, variableIds,
                drawing.UniqueId, links.Select(item => item.From), links.Select(item => item.To));
        }

        /// <summary>
        /// Pastes the clipboard into the scheme; what could not be pasted is reported.
        /// </summary>
        public async Task PasteToDocument(DrawingDataObject dataObject, NSelection selection, NDrawingDocument document, IFormView viewForm,
            ProgressViewModel progressViewModel, IDrawingViewPresenter presenter, IDrawingDocumentRepository drawingDocumentRepository,
            IMappingParameterRepository mappingParameterRepository, IEnumerable<HyperLinkCommand> hyperLinkCommands)
        {
            var drawing = (DrawingDocument)document;
            // A scheme without a registered paste service cannot accept pastes, so this call fails
            // with InvalidOperationException.
            var pasteService = drawing.GetServiceOfType(typeof(IPasteService)) as IPasteService ?? throw new InvalidOperationException();
            // Starts empty so the join below still has a sequence if the callback never assigns a
            // result.
            IEnumerable<string> errors = Enumerable.Empty<string>();
            // Cleared first so the update below acts only on nodes selected after this point, not
            // on the earlier selection.
            selection.DeselectAll();
            await presenter.ShowProgressForm(progressViewModel, Resources.PasteFromClipboard, async () =>
                errors = await pasteService.Paste(dataObject, drawing, progressViewModel, drawingDocumentRepository, viewForm.Device,
                    mappingParameterRepository));

            _updateElementsService.Update(selection.Nodes.OfType<Element>());
            // Flags the scheme's program for rebuilding after the paste has changed the scheme.
            drawing.SetNeedUpdateProgram();

            // Null and empty messages are dropped and the rest are joined with HTML line breaks:
            // for example, "a", "" and "b" give "a<br/>b". An all-empty list shows no popup.
            var errorText = string.Join("<br/>", errors.Where(item => !string.IsNullOrEmpty(item)));
            if (errorText.Length > 0)
            {
                viewForm.PopupNotifyService.ShowSystemMessage(new MessageItem(Brand.Current.AppTitle, errorText, null, hyperLinkCommands),
                    false, JalmenexSystemImages.Exclamation);
            }
        }
    }
}
