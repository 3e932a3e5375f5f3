/*
 * Rebuilds the simulation from the current drawing and returns it to its starting state. Reset
 * stops the timer and hands a fresh cancellation source to the simulation component. It then runs
 * the rebuild through the task launcher's CancelPreviousAndRunPriorityTask. The rebuild clears
 * time and the watch list, builds the program into a memory stream, initializes the IO elements,
 * installs mouse actions and a new step command, refreshes the views and notifies the component.
 */
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using Simulator;
using Element = ProgramRelayFBD.Element;
using ProgramRelayFBD.DomainLayer.Interfaces;
using System.IO;

namespace ProgramRelayFBD.ApplicationLayer.Simulation;

internal class ResetSimulationService
{
    private readonly BuildSimulationProgramService _buildSimulationProgram;
    private readonly SimulationModeMouseActionService _simulationModeMouseActionService;
    private readonly ISimulationTimer _simulationTimer;
    private readonly ITaskLauncher _taskLauncher;

    public ResetSimulationService(BuildSimulationProgramService buildSimulationProgramService, 
        SimulationModeMouseActionService simulationModeMouseActionService,
        ISimulationTimer simulationTimer,
        ITaskLauncher taskLauncher)
    {
        _buildSimulationProgram = buildSimulationProgramService;
        _simulationModeMouseActionService = simulationModeMouseActionService;
        _simulationTimer = simulationTimer;
        _taskLauncher = taskLauncher;
    }

    public async Task Reset(DrawingSimulationService simulationService, DrawingDocument drawingDocument, DomainLayer.Compilers.BaseCompiler compiler, ISimulationComponent simulationComponent)
    {
        _simulationTimer.Stop();
        // The source is disposed when Reset returns, after the awaited task, so its token stays
        // usable for the whole rebuild.
        using var cancellationSource = new CancellationTokenSource();
        simulationComponent.SetSimulatorCancellation(cancellationSource);
        var cancellationToken = cancellationSource.Token;
        await _taskLauncher.CancelPreviousAndRunPriorityTask(async () =>
        {
            simulationService.ResetTime();
            simulationService.ResetWatchList();

            var currentTime = simulationService.CurrentTime;
            // Shows the reset time in the status panel as days, hours, minutes, seconds and
            // milliseconds.
            Program.MainForm.PanelTimeSimulator.Text = string.Format(
                System.Globalization.CultureInfo.InvariantCulture,
                Properties.Resources.String202,
                currentTime.Days, currentTime.Hours, currentTime.Minutes, currentTime.Seconds,
                currentTime.Milliseconds);

            compiler.EnableSimulatorMode();
            // The first-run flag stays set while the program is built and the IO elements are
            // initialized, and is cleared before the step command is created.
            Methods.SetFirstRun(true);

            var simulateElements = new List<Element>();
            // This list is read after Build as the set of simulated elements.
            simulationComponent.AttachElementCollectionToCompilerEvents(simulateElements, simulationService, compiler);
            
            using var stream = new MemoryStream();
            var programItem = await _buildSimulationProgram.Build(stream, drawingDocument, simulateElements, arbiterWithMinCycleTime =>
                {
                    // Records the element with the smallest cycle time. MaxTimeCycle changes only
                    // when such an element exists.
                    simulationService.ElementWithMinCycleTime = arbiterWithMinCycleTime;

                    if (arbiterWithMinCycleTime != null)
                    {
                        simulationService.MaxTimeCycle =
                            arbiterWithMinCycleTime.GetSimulatorMinCycleTime();
                    }
                }, simulationService, compiler, cancellationToken);

            foreach (var simulationIo in simulateElements.OfType<ISimulationIO>())
            {
                simulationIo.InitializeIO(compiler);
                simulationIo.ResetIO(compiler);
            }

            simulationComponent.RegisterMouseActionByElements(simulateElements, _simulationModeMouseActionService, drawingDocument);
            // Drawing elements outside the simulated set get the empty mouse action service.
            simulationComponent.RegisterMouseActionByElements(drawingDocument.ActiveLayer.Nodes
                .OfType<Element>().Except(simulateElements), EmptyMouseActionService.Instance, drawingDocument);

            Methods.SetFirstRun(false);
            simulationService.SimulateStepCommand = simulationComponent.CreateStepCommand(programItem, compiler, simulationService.WatchPanelPresenter);
            drawingDocument.RefreshAllViews();

            simulationComponent.NotifyOnSimulationModeReset();
            simulationComponent.NotifyOnInitialValue();
        }, cancellationSource);
    }
}
