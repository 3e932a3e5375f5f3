/*
 * Presenter operations for a Nevron drawing: a progress wrapper around deferred work, grid
 * alignment, clipboard copy and paste, macro creation from a selection, and simulation start,
 * reset, pause and disable. Simulation calls receive the simulation service, drawing document and
 * compiler as arguments. PauseSimulator and StartRuntimeModeSimulator take none, so the simulator
 * they act on must be held by the implementation.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Forms;
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using Nevron.Dom;
using ProgramRelayFBD.ApplicationLayer.DeviceSettings.BoundaryObjects;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.ApplicationLayer.Simulation;
using ProgramRelayFBD.DomainLayer.Compilers;
using ProgramRelayFBD.ApplicationLayer.Importing;
using ProgramRelayFBD.Presenters;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.DomainLayer;

namespace ProgramRelayFBD.ApplicationLayer.Interfaces;

public interface IDrawingViewPresenter
{
    /// <summary>
    /// func is a Func&lt;Task&gt; rather than a Task, so the work does not start until the
    /// implementation invokes it.
    /// </summary>
    Task ShowProgressForm(ProgressViewModel progressViewModel, string title, Func<Task> func);

    void AlignToGrid(NNodeList nodes, ISchemeView schemeView);

    /// <summary>
    /// Elements, variables, and the from-connected and to-connected elements travel as separate
    /// Guid sequences beside the source document's Guid.
    /// </summary>
    void SetDataToClipboard(IDrawingDocumentRepository drawingDocumentRepository,
        IEnumerable<ImportingStComponentData> functionsData,
        IEnumerable<ImportingStComponentData> functionBlocksData,
        IEnumerable<Guid> elementsGuid,
        IEnumerable<Guid> variablesGuids, Guid sourceDocumentUniqueId,
        IEnumerable<Guid> fromConnectedElementsGuids, IEnumerable<Guid> toConnectedElementsGuids);

    Task StartSimulation(DrawingSimulationService simulationService, DrawingDocument drawingDocument, BaseCompiler compiler,
        AddValueShapesService addValueShapesService, IWin32Window ownerWindow);

    Task ResetSimulation(DrawingSimulationService simulationService, DrawingDocument drawingDocument, BaseCompiler compiler);

    void PauseSimulator();

    void StartRuntimeModeSimulator();

    void DisableSimulationMode(DrawingSimulationService simulationService, DrawingDocument drawingDocument);

    void BeforeRemovingElements(System.Collections.IList nodes, NDrawingDocument document);

    bool CanCopy();

    bool CanPaste();

    void ChangeCopyPasteToolEnabled(bool enabled);

    Task CopyFromDocument(NSelection selection, NDrawingDocument document, IFormView viewForm);

    /// <summary>
    /// Unlike CopyFromDocument, pasting is synchronous and returns void.
    /// </summary>
    void PasteToDocument(NSelection selection, NDrawingDocument document, IFormView viewForm, ProgressViewModel progressViewModel,
        IEnumerable<HyperLinkCommand> hyperLinkCommands);

    Task CreateMacroFromSelection(NSelection selection, NDrawingDocument document, IFormView mainForm, ProgressViewModel progressViewModel,
        ISchemeView schemeView);
}
