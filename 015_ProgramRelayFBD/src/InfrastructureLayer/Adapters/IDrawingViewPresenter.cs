/*
 * Gathers the drawing view's simulation controls and its clipboard and macro operations behind one
 * presenter contract. Simulation is started and reset with a simulation service, a drawing
 * document and a compiler, and DisableSimulationMode turns it off. Pausing and runtime mode take
 * no arguments. Editing operations work on a Nevron selection and document, and CanCopy and
 * CanPaste are queries used before copying or pasting.
 */
using System.Threading.Tasks;
using System.Windows.Forms;
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using ProgramRelayFBD.ApplicationLayer.Simulation;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.DomainLayer.Compilers;
using ProgramRelayFBD.Presenters;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    public interface IDrawingViewPresenter
    {
        public Task StartSimulation(DrawingSimulationService simulationService, 
            DrawingDocument drawingDocument, 
            BaseCompiler compiler, 
            AddValueShapesService addValueShapesService,
            IWin32Window ownerWindow);
        public Task ResetSimulation(DrawingSimulationService simulationService, 
            DrawingDocument drawingDocument, 
            BaseCompiler compiler);
        public void PauseSimulator();
        public void StartRuntimeModeSimulator();
        public void DisableSimulationMode(DrawingSimulationService simulationService, 
            DrawingDocument drawingDocument);
        
        public void BeforeRemovingElements(System.Collections.IList nodes, NDrawingDocument document);
        public bool CanCopy();
        public bool CanPaste();
        public void ChangeCopyPasteToolEnabled(bool enabled);
        public Task CopyFromDocument(NSelection selection, NDrawingDocument document, IFormView viewForm);
        /// <summary>
        /// Unlike CopyFromDocument, pasting returns no task, and it also takes a progress view
        /// model and hyperlink commands.
        /// </summary>
        public void PasteToDocument(NSelection selection, NDrawingDocument document, IFormView viewForm, ProgressViewModel progressViewModel, System.Collections.Generic.IEnumerable<ApplicationLayer.DeviceSettings.BoundaryObjects.HyperLinkCommand> hyperLinkCommands);
        public Task CreateMacroFromSelection(NSelection selection, NDrawingDocument document, IFormView mainForm, ProgressViewModel progressViewModel, ISchemeView schemeView);
    }
}
