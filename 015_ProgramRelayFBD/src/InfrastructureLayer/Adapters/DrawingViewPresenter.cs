/*
 * Connects the drawing editor's presenter interface to the simulation, copy/paste,
 * macro-generation and progress services, mostly by passing each call straight to an injected
 * component. Copying builds a repository whose serializer has no visitors or processors, then
 * hands it and this presenter to the copy tool. SetDataToClipboard packs a serialized repository,
 * element and variable ids and the running application version into one clipboard object. Pasting
 * reads the clipboard data, checks its application version, deserializes its document into a
 * repository set up to rename variables, and then hands that repository to the copy tool. The one
 * CopyPasteTool instance holds the enabled state that ChangeCopyPasteToolEnabled switches and that
 * CanCopy and CanPaste query.
 */
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.Interfaces;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.ApplicationLayer.Simulation;
using ProgramRelayFBD.ApplicationLayer.Importing;
using ProgramRelayFBD.DomainLayer.Compilers;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.AdjustProcessors;
using Nevron.Dom;
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Properties;
using ProgramRelayFBD.Presenters;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using ProgramRelayFBD.ApplicationLayer.DeviceSettings.BoundaryObjects;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    internal sealed class DrawingViewPresenter : IDrawingViewPresenter
    {
        private readonly ISimulationComponent _simulationComponent;
        private readonly CopyPasteTool _copyPasteService;
        readonly IGenerateMacroFromSelectionService _generateMacroService;

        private readonly IDeviceTargetRepository _deviceTargetRepository;

        private readonly IClipboardTool _clipboardTool;

        private readonly IShowProgressForm _showProgressForm;

        private readonly IProjectSettingsModelRepository _projectSettingsModelRepository;

        private readonly IVariableUniqueIdModificatorSerializer _variableUniqueIdModificatorSerializer;

        /// <summary>
        /// Created here rather than injected, so every presenter uses its own compatibility
        /// checker.
        /// </summary>
        private readonly CheckClipboardDataForCompatibility _checkForCompatibility;

        public DrawingViewPresenter(ISimulationComponent simulationComponent,
            CopyPasteTool copyPasteTool,
            IGenerateMacroFromSelectionService generateMacroService,
            IDeviceTargetRepository deviceTargetRepository,
            IClipboardTool clipboardTool,
            IShowProgressForm showProgressForm,
            IProjectSettingsModelRepository projectSettingsModelRepository,
            IVariableUniqueIdModificatorSerializer variableUniqueIdModificatorSerializer)
        {
            _simulationComponent = simulationComponent;
            _copyPasteService = copyPasteTool;
            _generateMacroService = generateMacroService;
            _clipboardTool = clipboardTool;
            _showProgressForm = showProgressForm;
            _projectSettingsModelRepository = projectSettingsModelRepository;
            _deviceTargetRepository = deviceTargetRepository;
            _variableUniqueIdModificatorSerializer = variableUniqueIdModificatorSerializer ?? throw new ArgumentNullException(nameof(variableUniqueIdModificatorSerializer));

            _checkForCompatibility = new CheckClipboardDataForCompatibility();
        }

        public Task StartSimulation(DrawingSimulationService simulationService,
            DrawingDocument drawingDocument,
            BaseCompiler compiler,
            AddValueShapesService addValueShapesService,
            IWin32Window ownerWindow)
        {
            return _simulationComponent.EnableModeSimulatorAsync(simulationService, drawingDocument, compiler, addValueShapesService, ownerWindow);
        }

        public Task ResetSimulation(DrawingSimulationService simulationService,
            DrawingDocument drawingDocument,
            BaseCompiler compiler)
        {
            return _simulationComponent.ResetSimulation(simulationService, drawingDocument, compiler);
        }

        public void StartRuntimeModeSimulator()
        {
            _simulationComponent.StartRuntimeModeSimulator();
        }

        public void PauseSimulator()
        {
            _simulationComponent.PauseSimulator();
        }

        public void DisableSimulationMode(DrawingSimulationService simulationService, DrawingDocument drawingDocument)
        {
            _simulationComponent.DisableModeSimulator(simulationService, drawingDocument);
        }

        public Task CopyFromDocument(NSelection selection, NDrawingDocument document, IFormView viewForm)
        {
            // When copying is not allowed, this returns an already completed Task<bool> with
            // false, and no repository is built.
            if (!this.CanCopy())
                return Task.FromResult(false);

            // A fresh repository is built for each copy, with a new DeviceTargetRepository and a
            // serializer given empty visitor and processor lists, so the document is serialized
            // without adjustment.
            var repo = new DrawingDocumentRepository(new DeviceTargetRepository(),
                _projectSettingsModelRepository,
                _variableUniqueIdModificatorSerializer,
                new DocumentModelSerializer(Enumerable.Empty<IDocumentStoreModelVisitor>(), Enumerable.Empty<IDocumentStoreModelProcessor>()));
            return _copyPasteService.CopyFromDocument(selection, document, viewForm, repo, this);
        }

        /// <summary>
        /// Because this is async void, callers cannot await the paste, and exceptions other than
        /// the two caught types are not returned to them.
        /// </summary>
        public async void PasteToDocument(NSelection selection, NDrawingDocument document, IFormView viewForm, ProgressViewModel progressViewModel,
            IEnumerable<HyperLinkCommand> hyperLinkCommands)
        {
            // The DrawingDocumentRepository and the MappingParameterRepository share this one
            // settings repository instance.
            var repo = new ProjectSettingsModelRepository();
            var drawingDocumentRepo = new DrawingDocumentRepository(_deviceTargetRepository, repo,
                new VariableUniqueIdModificatorRepository(),
                new DocumentModelSerializer(new[] { new RenameVariablesInDocumentVisitor() }, Enumerable.Empty<IDocumentStoreModelProcessor>()));
            var mappingParamRepo = new MappingParameterRepository(repo);
            try
            {
                var clipboardData = _clipboardTool.GetDataFromClipboard();
                // The version check runs before deserialization, so if it throws, the clipboard
                // document is never loaded.
                _checkForCompatibility.CheckByApplicationVersion(clipboardData.ApplicationVersion);
                drawingDocumentRepo.Deserialize(clipboardData.Document);

                await _copyPasteService.PasteToDocument(clipboardData, selection, document, viewForm, progressViewModel, this,
                    drawingDocumentRepo, mappingParamRepo, hyperLinkCommands);
            }
            catch (InvalidOperationException ex)
            {
                // An InvalidOperationException is reported in a message box. The version exception
                // below is shown instead as a popup notification titled with the application
                // title.
                viewForm.Presenter.ShowMessage(ex.Message, MessageBoxButtons.OK, JalmenexSystemImages.Error);
            }
            catch (ClipboardDataVersionException ex)
            {
                var item = new MessageItem(Brand.Current.AppTitle, ex.Message, null);
                viewForm.PopupNotifyService.ShowSystemMessage(item, false, JalmenexSystemImages.Error);
            }
        }

        public async Task CreateMacroFromSelection(NSelection selection, NDrawingDocument document, IFormView mainForm, ProgressViewModel progressViewModel, ISchemeView schemeView)
        {
            // With an empty selection nothing happens: no dialog appears, and BeginInit and
            // EndInit are not called.
            if (selection.NodesCount == 0)
                return;

            // These two lookups sit outside the try block, so their exceptions reach the caller
            // without DeselectAll or EndInit running.
            NLibraryGroup macroGroup = mainForm.LibraryPresenter.GetMacroGroup();
            var uniqueMacroName = mainForm.LibraryPresenter.GetUniqueMacroName();
            try
            {
                // BeginInit is paired with EndInit in the finally block, so the scheme view leaves
                // init mode even when macro generation fails.
                schemeView.BeginInit();
                await TaskExtensions.WithAggregatedExceptions(_generateMacroService
                    .GenerateMacroFromSelection(selection.Nodes.Cast<INNode>(), uniqueMacroName, macroGroup.Document,
                        progressViewModel, this, "FunctionBlock", "ProgramRelayFBD.", schemeView));
            }
            catch (AggregateException e)
            {
                // Flattening and taking the base exception reports the innermost cause rather than
                // the wrapper's generic message.
                var message = e.Flatten().GetBaseException().Message;
                mainForm.Presenter.ShowMessage(message, MessageBoxButtons.OKCancel, JalmenexSystemImages.Error);
            }
            catch (Exception e)
            {
                var message = e.Message;
                mainForm.Presenter.ShowMessage(message, MessageBoxButtons.OKCancel, JalmenexSystemImages.Error);
            }
            finally
            {
                // The selection is cleared whatever the outcome, including after an error.
                selection.DeselectAll();
                schemeView.EndInit();
            }
        }

        public void BeforeRemovingElements(IList nodes, NDrawingDocument document)
        {
            // A null document throws an ArgumentException with a resource message, not an
            // ArgumentNullException.
            if (document == null)
                throw new ArgumentException(Resources.DocumentReferenceNotFound);

            if (nodes.Count == 0)
                return;

            // The document must be a DrawingDocument; the as-cast gives null for any other type,
            // and the dereference below would then fail.
            var drawingDocument = document as DrawingDocument;
            // Only the nodes that pass Element.FilterOfElement have their connectors deleted
            // before removal.
            var nodesWithConnectors = new NNodeList(nodes)
                .Filter(Element.FilterOfElement);
            drawingDocument!.DeleteConnectors(nodesWithConnectors);
        }

        public bool CanCopy()
        {
            return _copyPasteService.CanCopy();
        }

        public bool CanPaste()
        {
            return _copyPasteService.CanPaste();
        }

        /// <summary>
        /// This switches the same CopyPasteTool whose state CanCopy and CanPaste report.
        /// </summary>
        public void ChangeCopyPasteToolEnabled(bool enabled)
        {
            if (enabled)
                _copyPasteService.Enable();
            else
                _copyPasteService.Disable();
        }

        public Task ShowProgressForm(ProgressViewModel progressViewModel, string title, Func<Task> func)
        {
            return _showProgressForm.Show(progressViewModel, title, func);
        }

        public void AlignToGrid(NNodeList nodes, ISchemeView schemeView)
        {
            schemeView.AlignToGrid(nodes);
        }

        public void SetDataToClipboard(IDrawingDocumentRepository drawingDocumentRepository, IEnumerable<ImportingStComponentData> functionsData,
            IEnumerable<ImportingStComponentData> functionBlocksData,
            IEnumerable<Guid> elementsGuid, IEnumerable<Guid> variablesGuids, Guid sourceDocumentUniqueId,
            IEnumerable<Guid> fromConnectedElementsGuids, IEnumerable<Guid> toConnectedElementsGuids)
        {
            // The cast requires the concrete DrawingDocumentRepository; any other implementation
            // throws InvalidCastException. The application version string travels with the data,
            // so paste can check an ApplicationVersion read from the clipboard.
            var drawingDataObject = new DrawingDataObject(((DrawingDocumentRepository)drawingDocumentRepository).Serialize(),
                functionsData, functionBlocksData,
                elementsGuid,
                variablesGuids, NativeMethods.ApplicationVersion.ToString(),
                sourceDocumentUniqueId, fromConnectedElementsGuids, toConnectedElementsGuids);
            _clipboardTool.SetDataToClipboard(drawingDataObject);
        }
    }
}
