/*
 * Serves the drawing view by passing simulation commands to an ISimulationComponent and copy,
 * paste and macro work to CopyPasteTool and related services. Copy builds a
 * DrawingDocumentRepository that has no visitors and hands it to the tool together with this
 * presenter. SetDataToClipboard serializes such a repository into a DrawingDataObject stamped with
 * the current application version. Paste reads that object back from the clipboard, checks the
 * version, and deserializes the document into a fresh repository that renames variables. It then
 * lets the tool insert the result while a NetworkVariableAddedEvent handler is registered. Errors
 * from paste and macro generation are shown to the user instead of being rethrown.
 */
using CommandProcessor;
using DomainTemplates;
using static DomainTemplates.DomainEvents;
using Nevron.Dom;
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.DeviceSettings.BoundaryObjects;
using ProgramRelayFBD.ApplicationLayer.Importing;
using ProgramRelayFBD.ApplicationLayer.Interfaces;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.ApplicationLayer.Simulation;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Compilers;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Events;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.AdjustProcessors;
using ProgramRelayFBD.Presenters;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Properties;
using IDrawingViewPresenter = ProgramRelayFBD.ApplicationLayer.Interfaces.IDrawingViewPresenter;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Minor Code Smell", "S927:Parameter names should match base declaration and other partial definitions", Justification = "Incorrect execution")]
    internal sealed class DrawingViewPresenter : IDrawingViewPresenter
    {
        /// <summary>
        /// Registered for NetworkVariableAddedEvent only for the length of a single PasteToDocument
        /// call.
        /// </summary>
        private readonly DomainTemplates.IDomainEventHandler<NetworkVariableAddedEvent> _domainEventHandler;
        private readonly ISimulationComponent _simulationComponent;
        private readonly CopyPasteTool _copyPasteService;
        private readonly IGenerateMacroFromSelectionService _generateMacroService;
        private readonly IDeviceTargetRepository _deviceTargetRepository;
        private readonly IClipboardTool _clipboardTool;
        private readonly IShowProgressForm _showProgressForm;
        private readonly IProjectSettingsModelRepository _projectSettingsModelRepository;
        private readonly IVariableUniqueIdModificatorSerializer _variableUniqueIdModificatorSerializer;
        /// <summary>
        /// Built here rather than injected. PasteToDocument uses it to check the application
        /// version stored with clipboard data.
        /// </summary>
        private readonly CheckClipboardDataForCompatibility _checkForCompatibility;

        /// <summary>
        /// Only variableUniqueIdModificatorSerializer is null-checked. A null in any other
        /// collaborator shows up only when the member that uses it runs, and ShowProgressForm
        /// accepts a null progress form.
        /// </summary>
        internal DrawingViewPresenter(
            DomainTemplates.IDomainEventHandler<NetworkVariableAddedEvent> domainEventHandler,
            ISimulationComponent simulationComponent,
            CopyPasteTool copyPasteTool,
            IGenerateMacroFromSelectionService generateMacroService,
            IDeviceTargetRepository deviceTargetRepository,
            IClipboardTool clipboardTool,
            IShowProgressForm showProgressForm,
            IProjectSettingsModelRepository projectSettingsModelRepository,
            IVariableUniqueIdModificatorSerializer variableUniqueIdModificatorSerializer)
        {
            _domainEventHandler = domainEventHandler;
            _simulationComponent = simulationComponent;
            _copyPasteService = copyPasteTool;
            _generateMacroService = generateMacroService;
            _deviceTargetRepository = deviceTargetRepository;
            _clipboardTool = clipboardTool;
            _showProgressForm = showProgressForm;
            _projectSettingsModelRepository = projectSettingsModelRepository;
            _variableUniqueIdModificatorSerializer = variableUniqueIdModificatorSerializer ??
                                                     throw new ArgumentNullException(
                                                         nameof(variableUniqueIdModificatorSerializer));
            _checkForCompatibility = new CheckClipboardDataForCompatibility();
        }

        /// <summary>
        /// Passes straight through to EnableModeSimulatorAsync and returns the component's own
        /// task, so awaiting it sees the component's result or failure.
        /// </summary>
        public Task StartSimulation(
            [System.Diagnostics.CodeAnalysis.SuppressMessage(
                "CodeQuality",
                "IDE0060:Remove unused parameter",
                Justification = "Request from Jansen DI")]
            DrawingSimulationService simulationService,
            DrawingDocument drawingDocument,
            BaseCompiler compiler,
            AddValueShapesService addValueShapesService,
            IWin32Window owner)
        {
            return _simulationComponent.EnableModeSimulatorAsync(
                simulationService,
                drawingDocument,
                compiler,
                addValueShapesService,
                owner);
        }

        /// <summary>
        /// Passes straight through; the returned task belongs to the simulation component.
        /// </summary>
        public Task ResetSimulation(DrawingSimulationService simulationService, DrawingDocument drawingDocument, BaseCompiler compiler)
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

        /// <summary>
        /// Passes both arguments to DisableModeSimulator; nothing is awaited.
        /// </summary>
        public void DisableSimulationMode(
            [System.Diagnostics.CodeAnalysis.SuppressMessage(
                "CodeQuality",
                "IDE0060:Remove unused parameter",
                Justification = "Request from Jansen DI")]
            DrawingSimulationService simulationService,
            DrawingDocument drawingDocument)
        {
            _simulationComponent.DisableModeSimulator(simulationService, drawingDocument);
        }

        /// <summary>
        /// A new repository is built for every copy. It uses a new DeviceTargetRepository rather
        /// than the injected one, and a serializer with no visitors or processors, so copied
        /// content is serialized as it stands.
        /// </summary>
        public Task CopyFromDocument(NSelection selection, NDrawingDocument document, IFormView viewForm)
        {
            var drawingDocumentRepository = new DrawingDocumentRepository(
                new DeviceTargetRepository(),
                _projectSettingsModelRepository,
                _variableUniqueIdModificatorSerializer,
                new DocumentModelSerializer(
                    Enumerable.Empty<IDocumentStoreModelVisitor>(),
                    Enumerable.Empty<IDocumentStoreModelProcessor>()));
            
            // Passing this gives the tool access to the presenter's members, such as
            // SetDataToClipboard and ShowProgressForm.
            return _copyPasteService.CopyFromDocument(
                selection,
                document,
                viewForm,
                drawingDocumentRepository,
                this);
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("AsyncUsage.CSharp.MissingAwaitableParametersDetector", "CC0022:Should dispose object", Justification = "Auxiliary object.")]
        public async void PasteToDocument(
            NSelection selection,
            NDrawingDocument document,
            IFormView viewForm,
            ProgressViewModel progressViewModel,
            IEnumerable<HyperLinkCommand> hyperLinkCommands)
            {
            // The handler is live only for this paste. The finally block disposes the registration
            // even if the paste fails.
            var register = DomainEvents.RegisterHandler<NetworkVariableAddedEvent>(_domainEventHandler.Handle);

            try
            {
                // A fresh settings repository is shared by the parameter and document
                // repositories, so both see the same settings during this paste.
                var projectSettings = new ProjectSettingsModelRepository();
                var parameterRepository = new MappingParameterRepository(projectSettings);
                // Unlike copy, deserialized content passes through
                // RenameVariablesInDocumentVisitor before it is pasted.
                var drawingDocumentRepository = new DrawingDocumentRepository(
                    _deviceTargetRepository,
                    projectSettings,
                    new VariableUniqueIdModificatorRepository(),
                    new DocumentModelSerializer(
                        new IDocumentStoreModelVisitor[]
                        {
                            new RenameVariablesInDocumentVisitor(),
                        },
                        Enumerable.Empty<IDocumentStoreModelProcessor>()));

                try
                {
                    DrawingDataObject drawingDataObject = _clipboardTool.GetDataFromClipboard();

                    // The version is checked before anything is deserialized or inserted into the
                    // target document.
                    this._checkForCompatibility.CheckByApplicationVersion(drawingDataObject.ApplicationVersion);

                    // The clipboard document must be loaded into the repository before the tool
                    // pastes from it.
                    drawingDocumentRepository.Deserialize(drawingDataObject.Document);

                    await _copyPasteService.PasteToDocument(
                        drawingDataObject,
                        selection,
                        document,
                        viewForm,
                        progressViewModel,
                        this,
                        drawingDocumentRepository,
                        parameterRepository,
                        hyperLinkCommands);
                }
                catch (InvalidOperationException error)
                {
                    // Invalid-operation errors appear in a modal box with an OK button.
                    viewForm.Presenter.ShowMessage(error.Message, MessageBoxButtons.OK, JalmenexSystemImages.Error);
                }
                catch (ClipboardDataVersionException error)
                {
                    // Version mismatches go to a popup notification titled with the application
                    // name instead of a modal box.
                    var messageItem = new MessageItem(Brand.Current.AppTitle, error.Message, null);
                    viewForm.PopupNotifyService.ShowSystemMessage(messageItem, false, JalmenexSystemImages.Error);
                }
            }
            finally
            {
                // The null-conditional guards the case where registration returned no disposable.
                register?.Dispose();
            }
        }

        /// <summary>
        /// Builds a macro from the selected nodes inside the library's macro group. The scheme view
        /// is suspended for the duration, and the selection is always cleared afterwards.
        /// </summary>
        public async Task CreateMacroFromSelection(
            NSelection selection,
            NDrawingDocument document,
            IFormView mainForm,
            ProgressViewModel progressViewModel,
            ISchemeView schemeView)
        {
            // The group and the unique name are fetched before the try block, so a failure here
            // reaches the caller and BeginInit is never called.
            var macroGroup = mainForm.LibraryPresenter.GetMacroGroup();
            var macroName = mainForm.LibraryPresenter.GetUniqueMacroName();
            try
            {
                // Paired with EndInit in the finally block, so the view is resumed whether
                // generation succeeds or fails.
                schemeView.BeginInit();
                // The template prefix comes from nameof, giving "ProgramRelayFBD.", and is used
                // with the "FunctionBlock" template source.
                var macroGeneratorTask = _generateMacroService.GenerateMacroFromSelection(
                    selection.Nodes.Cast<INNode>(),
                    componentName: macroName,
                    macroGroup.Document, 
                    progressViewModel,
                    this, 
                    templateSource: "FunctionBlock", 
                    templateSourceFolderPath: $"{nameof(ProgramRelayFBD)}.", 
                    schemeView);
                await macroGeneratorTask.WithAggregatedExceptions();
            }
            catch (AggregateException error)
            {
                // Flatten followed by GetBaseException digs down through single-inner wrappers. An
                // aggregate wrapping an aggregate wrapping an error with message "x" shows "x". If
                // there are several inner errors, the flattened aggregate's own message is shown.
                var text = error.Flatten().GetBaseException().Message;
                mainForm.Presenter.ShowMessage(text, MessageBoxButtons.OKCancel, JalmenexSystemImages.Error);
            }
            catch (Exception exception)
            {
                var text = exception.Message;
                mainForm.Presenter.ShowMessage(text, MessageBoxButtons.OKCancel, JalmenexSystemImages.Error);
            }
            finally
            {
                // Runs on every path, so the selection never stays highlighted and the view is
                // never left suspended.
                selection.DeselectAll();
                schemeView.EndInit();
            }
        }

        /// <summary>
        /// A null document throws ArgumentException and an empty node list returns at once.
        /// Otherwise only the nodes accepted by Element.FilterOfElement have their connectors
        /// deleted.
        /// </summary>
        public void BeforeRemovingElements(IList nodes, NDrawingDocument document)
        {
            if (document == null)
            {
                throw new ArgumentException(Resources.DocumentReferenceNotFound);
            }

            if (nodes.Count <= 0)
            {
                return;
            }

            var drawingDocument = document as DrawingDocument;
            // Filtering keeps connector deletion limited to element nodes in the removed set.
            var nodeList = new NNodeList(nodes).Filter(Element.FilterOfElement);
            drawingDocument.DeleteConnectors(nodeList);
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
        /// Maps the flag onto the tool's separate Enable and Disable calls.
        /// </summary>
        public void ChangeCopyPasteToolEnabled(bool enabled)
        {
            if (enabled)
            {
                _copyPasteService.Enable();
            }
            else
            {
                _copyPasteService.Disable();
            }
        }

        /// <summary>
        /// With no progress form supplied, the call yields null and func is not invoked.
        /// </summary>
        public Task ShowProgressForm(ProgressViewModel progressViewModel, string title, Func<Task> func)
        {
            return _showProgressForm?.Show(progressViewModel, title, func);
        }

        public void AlignToGrid(NNodeList nodes, ISchemeView schemeView)
        {
            schemeView.AlignToGrid(nodes);
        }

        /// <summary>
        /// Packs the serialized document, imported component data, element and variable ids, and
        /// the connections into and out of the selection into one DrawingDataObject on the
        /// clipboard.
        /// </summary>
        public void SetDataToClipboard(
            IDrawingDocumentRepository drawingDocumentRepository,
            IEnumerable<ImportingStComponentData> functionsData,
            IEnumerable<ImportingStComponentData> functionBlocksData,
            IEnumerable<Guid> elementsGuid,
            IEnumerable<Guid> variablesGuids,
            Guid sourceDocumentUniqueId,
            IEnumerable<Guid> fromConnectedElementsGuids,
            IEnumerable<Guid> toConnectedElementsGuids)
        {
            // Serialize is only on the concrete repository, so the argument must be a
            // DrawingDocumentRepository. The version recorded here is what PasteToDocument later
            // checks.
            DrawingDataObject drawingDataObject = new DrawingDataObject(
                ((DrawingDocumentRepository)drawingDocumentRepository).Serialize(),
                functionsData,
                functionBlocksData,
                elementsGuid,
                variablesGuids,
                NativeMethods.ApplicationVersion.ToString(),
                sourceDocumentUniqueId,
                fromConnectedElementsGuids,
                toConnectedElementsGuids);

            _clipboardTool.SetDataToClipboard(drawingDataObject);
        }
    }
}
