/*
 * Puts a drawing into simulation mode. It starts the simulation service first, then runs a
 * priority task that cancels any earlier one. That task prepares the document, builds the
 * simulation program, wires inputs and outputs, mouse actions and the step command, and announces
 * the new mode. Finally it restores the watch panel. Steps inside the task depend on their order,
 * because the build and the compiler hookup fill the element list that the later steps read.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CommandProcessor;
using Nevron.Diagram;
using Nevron.Diagram.Batches;
using Nevron.Dom;
using Nevron.Filters;
using Jalmenex.Compiling;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.DomainLayer.Compilers;
using ProgramRelayFBD.DomainLayer.Interfaces;
using Simulator;

namespace ProgramRelayFBD.ApplicationLayer.Simulation
{
    internal class StartSimulationModeService
    {
	    private readonly BuildSimulationProgramService _buildSimulationProgram;
        private readonly SimulationModeMouseActionService _simulationModeMouseActionService;
        private readonly ITaskLauncher _taskLauncher;

        public StartSimulationModeService(BuildSimulationProgramService buildSimulationProgram, SimulationModeMouseActionService simulationModeMouseActionService, ITaskLauncher taskLauncher)
        {
	        _buildSimulationProgram = buildSimulationProgram;
            _simulationModeMouseActionService = simulationModeMouseActionService;
            _taskLauncher = taskLauncher;
        }

        public async Task Start(DrawingSimulationService simulationService, DrawingDocument drawingDocument, BaseCompiler compiler, AddValueShapesService addValueShapesService, ISimulationComponent simulationComponent, System.Windows.Forms.IWin32Window owner)
        {
            simulationService.Start();

            // Disposed when Start returns; its token goes to the build, and the source itself is
            // handed to the launcher together with the task.
            using var cancellationSource = new CancellationTokenSource();
            var cancellationToken = cancellationSource.Token;

            await _taskLauncher.CancelPreviousAndRunPriorityTask(async () =>
            {
                drawingDocument.SetBackgroundColor(NativeMethods.backgroundSimulator);

                // Only text shapes of the active layer are moved to the back, and only when the
                // batch reports it can move them backward.
                var textShapes = drawingDocument.ActiveLayer.Children(new NInstanceOfTypeFilter(typeof(NTextShape)));
                var reorder = new NBatchReorder(drawingDocument, textShapes);
                if (reorder.CanSendBackward(false))
                    reorder.SendToBack(false);

                compiler.EnableSimulatorMode();
                // The first-run flag stays true from before the build until mouse actions are
                // registered, and is cleared before the step command is created.
                Methods.SetFirstRun(true);
                // Handed empty to the compiler event hookup and the build, then read afterwards to
                // initialise I/O and to choose each element's mouse action service.
                var simulateElements = new List<Element>();
                using var stream = new System.IO.MemoryStream();

                addValueShapesService.AddToDocument(drawingDocument, simulationService);
                simulationComponent.AttachElementCollectionToCompilerEvents(simulateElements, simulationService, compiler);
                ProgramItem program = await _buildSimulationProgram.Build(
	                stream,
	                drawingDocument,
	                simulateElements,
	                arbiterWithMinCycleTime =>
	                {
		                // Build callback that records the element with the smallest cycle time
		                // and, when one exists, uses its simulator minimum cycle time as
		                // MaxTimeCycle; on null the previous MaxTimeCycle stays.
		                simulationService.ElementWithMinCycleTime = arbiterWithMinCycleTime;
		                if (arbiterWithMinCycleTime != null)
			                simulationService.MaxTimeCycle = arbiterWithMinCycleTime.GetSimulatorMinCycleTime();
	                },
	                simulationService,
					compiler,
                    cancellationToken);

                foreach (var simulationIO in simulateElements.OfType<ISimulationIO>())
                {
                    simulationIO.InitializeIO(compiler);
                }

                simulationComponent.RegisterMouseActionByElements(simulateElements, _simulationModeMouseActionService, drawingDocument);
                // Every element in the active layer that is not in the simulated list gets the
                // empty mouse action service instead.
                simulationComponent.RegisterMouseActionByElements(
                    drawingDocument.ActiveLayer.Nodes.OfType<Element>().Except(simulateElements),
                    EmptyMouseActionService.Instance,
                    drawingDocument);

                Methods.SetFirstRun(false);

                simulationService.SimulateStepCommand = simulationComponent.CreateStepCommand(program, compiler, simulationService.WatchPanelPresenter);

                drawingDocument.RefreshAllViews();

                simulationComponent.NotifyOnSimulationModeReset();
                simulationComponent.NotifyOnSimulationModeStart(owner);
                simulationComponent.NotifyOnSimulationModeStepByStep();
                simulationComponent.NotifyOnInitialValue();

            }, cancellationSource);

            InitializeWatchPanel(simulationService.WatchPanelPresenter, simulationService);
        }

        private static void InitializeWatchPanel(IWatchPanelPresenter watchPanelPresenter, DrawingSimulationService simulationService)
        {
            if (watchPanelPresenter is null)
                return;

            // ToArray copies the observed variables before Reset is called, so they can be
            // re-added to the watch list even if Reset empties the presenter; with none observed,
            // nothing is added.
            var observedVariables = watchPanelPresenter.GetObservedVariables().ToArray();

            watchPanelPresenter.Reset();

            if (observedVariables.Length > 0)
                simulationService.AddVariablesToWatchList(observedVariables);
        }
    }
}
