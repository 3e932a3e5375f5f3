/*
 * Coordinates simulation mode for a drawing document. The constructor builds the mode services
 * itself, with one BuildSimulationProgramService shared by the start and reset services. Mouse
 * registration, variable storage and the event aggregator are supplied from outside. Start and
 * reset receive this component itself as an argument, alongside the drawing, the compiler and the
 * simulation service. Mode changes are announced by publishing SimulationModeChangedEvent or
 * SimulationModeStartedEvent on the event aggregator. Compiler events are wired to the
 * DrawingSimulationService so that each step runs its program's pre- and post-step commands.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CommandProcessor;
using DomainTemplates;
using Nevron.Diagram;
using Jalmenex.Compiling;
using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.ApplicationLayer.Simulation;
using ProgramRelayFBD.DomainLayer.Compilers;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.DomainLayer.VariableDescriptors.VariableReferences.Specifications;
using ProgramRelayFbd.Messages.Events.Simulator;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Simulation
{
    internal sealed class SimulationComponent : ISimulationComponent
    {
        private readonly IRegisterMouseActionService _registerMouseActionService;
        /// <summary>
        /// Holds the cancellation source of the running simulator; it is replaced only through
        /// SetSimulatorCancellation.
        /// </summary>
        private System.Threading.CancellationTokenSource _simulatorCancellation;
        private readonly IEventAggregator _eventAggregator;
        private readonly ISimulationVariableRepository _variableInfoRepository;
        private readonly RemoveValueShapesService _removeValueShapesService;
        private readonly IElementMouseActionService _elementMouseActionService;
        private readonly ResetSimulationService _resetSimulationService;
        private readonly StartSimulationModeService _startSimulationModeService;
        private readonly StartRuntimeModeService _startRuntimeModeService;
        private readonly SwitchToStepByStepMode _switchToStepByStepMode;
        /// <summary>
        /// Filter applied in NotifyOnInitialValue to choose which stored variables are reported.
        /// </summary>
        private readonly ISpecification<BaseVariableInfo> _variableSpecification;

        public SimulationComponent(
            IRegisterMouseActionService registerMouseActionService,
            IEventAggregator eventAggregator,
            ISimulationVariableRepository variableInfoRepository,
            IElementMouseActionService elementMouseActionService,
            ISimulationTimer simulationTimer,
            SimulationModeMouseActionService simulationModeMouseActionService,
            ITaskLauncher taskLauncher,
            IExtractFromElementService extractFromElementService)
        {
            _registerMouseActionService = registerMouseActionService;
            _eventAggregator = eventAggregator;
            _variableInfoRepository = variableInfoRepository;
            _elementMouseActionService = elementMouseActionService;

            // The services built here are owned by this component; each instance gets its own set.
            _removeValueShapesService = new RemoveValueShapesService();

            // One program builder instance feeds both the reset service and the start service.
            var buildSimulationProgramService = new BuildSimulationProgramService(
                variableInfoRepository, extractFromElementService);

            _resetSimulationService = new ResetSimulationService(
                buildSimulationProgramService,
                simulationModeMouseActionService,
                simulationTimer,
                taskLauncher);

            _startSimulationModeService = new StartSimulationModeService(
                buildSimulationProgramService,
                simulationModeMouseActionService,
                taskLauncher);

            _startRuntimeModeService = new StartRuntimeModeService(
                _eventAggregator,
                simulationTimer);

            _switchToStepByStepMode = new SwitchToStepByStepMode(_eventAggregator, simulationTimer);

            _variableSpecification = new VariableWithAnyExternalReferences();
        }

        public Task EnableModeSimulatorAsync(DrawingSimulationService simulationService,
            DrawingDocument drawingDocument, global::ProgramRelayFBD.DomainLayer.Compilers.BaseCompiler compiler,
            AddValueShapesService addValueShapesService, System.Windows.Forms.IWin32Window ownerWindow)
        {
            // The returned task is the start service's own task, so callers await the whole start
            // sequence.
            return _startSimulationModeService.Start(simulationService, drawingDocument, compiler, addValueShapesService,
                this, ownerWindow);
        }

        public Task ResetSimulation(
            DrawingSimulationService simulationService,
            DrawingDocument drawingDocument,
            global::ProgramRelayFBD.DomainLayer.Compilers.BaseCompiler compiler)
        {
            return _resetSimulationService.Reset(simulationService, drawingDocument, compiler, this);
        }

        /// <summary>
        /// Pausing is delegated to the step-by-step switch, which was built with the same
        /// simulation timer as the runtime-mode service.
        /// </summary>
        public void PauseSimulator()
        {
            _switchToStepByStepMode.Switch();
        }

        public void StartRuntimeModeSimulator()
        {
            _startRuntimeModeService.Start();
        }

        public void DisableModeSimulator(DrawingSimulationService simulationService, DrawingDocument drawingDocument)
        {
            // Steps run in this order: value shapes are removed, editing mouse actions are
            // re-registered on every Element in the active layer, and the background returns to
            // the default colour. Only then is the simulation stopped and Stopped published.
            _removeValueShapesService.RemoveAll(drawingDocument);

            _registerMouseActionService.RegisterByElements(
                drawingDocument.ActiveLayer.Nodes.OfType<Element>(),
                _elementMouseActionService, drawingDocument);

            drawingDocument.SetBackgroundColor(NativeMethods.backgroundDefault);

            simulationService.Stop();

            _eventAggregator.Publish(new SimulationModeChangedEvent(SimulationMode.Stopped));
        }

        public void NotifyOnInitialValue()
        {
            // Each stored pair carries the variable info in Item1 and its value in Item2. These
            // become VariableValue entries keyed by the variable's UniqueId.
            var variables = _variableInfoRepository.GetAllWithValues(_variableSpecification)
                .Select(item => new VariableValue(item.Item2, item.Item1.UniqueId)).ToList();

            // Nothing is published when no variable matches, so subscribers never receive an empty
            // change event from here.
            if (variables.Count > 0)
            {
                _eventAggregator.Publish(new VariableValueChangedEvent(variables));
            }
        }

        public void RegisterMouseActionByElements(
            IEnumerable<Element> elements, IElementMouseActionService elementMouseActionService, NDocument document)
        {
            _registerMouseActionService.RegisterByElements(elements, elementMouseActionService, document);
        }

        public AsyncActionCommand CreateStepCommand(ProgramItem programItem,
            global::ProgramRelayFBD.DomainLayer.Compilers.BaseCompiler compiler,
            IWatchPanelPresenter watchPanelPresenter)
        {
            // A new step service is created for each command and bound to the given watch panel.
            // The command's cancellation token is forwarded to each step run.
            var service = new RunCompilerStepService(_variableInfoRepository, _eventAggregator, watchPanelPresenter);

            return new AsyncActionCommand(async token =>
            {
                await service.Run(compiler, programItem, token);
            });
        }

        public void NotifyOnSimulationModeReset()
        {
            _eventAggregator.Publish(new SimulationModeChangedEvent(SimulationMode.Reset));
        }

        public void NotifyOnSimulationModeStepByStep()
        {
            _eventAggregator.Publish(new SimulationModeChangedEvent(SimulationMode.StepByStep));
        }

        public void NotifyOnSimulationModeStart(System.Windows.Forms.IWin32Window owner)
        {
            // Publishes the owner window's native handle rather than the window object.
            _eventAggregator.Publish(new SimulationModeStartedEvent(owner.Handle));
        }

        public System.Threading.CancellationTokenSource SetSimulatorCancellation(System.Threading.CancellationTokenSource cancellationSource)
        {
            // Swaps in the new source atomically and returns the previous one, leaving its
            // cancellation or disposal to the caller. Passing null clears the slot.
            return System.Threading.Interlocked.Exchange(ref _simulatorCancellation, cancellationSource);
        }

        public void AttachElementCollectionToCompilerEvents(ICollection<Element> simulateElements,
            DrawingSimulationService simulationService, global::ProgramRelayFBD.DomainLayer.Compilers.BaseCompiler compiler)
        {
            // Each call subscribes a new set of handlers on the compiler, and nothing here
            // unsubscribes them. When the simulator stops, every element in the collection that
            // implements ISimulationIO releases its IO, and the step command is replaced by
            // AsyncActionCommand.Empty.
            compiler.SimulatorStoped += (sender, args) =>
            {
                foreach (var element in simulateElements.OfType<ISimulationIO>())
                {
                    element.DeinitializeIO();
                }
                
                simulationService.SimulateStepCommand = AsyncActionCommand.Empty;
            };
            
            // Before and after each step, the simulation service runs the commands tied to that
            // step's program.
            compiler.BeforeRunningStep += (object _, ProgramItem programItem) =>
            {
                simulationService.ExecuteBeforeCompileCommands(programItem.Program);
            };
            
            compiler.AfterRunningStep += (object _, ProgramItem programItem) =>
            {
                simulationService.ExecuteAfterCompileCommands(programItem.Program);
            };
            
            // After analysis, the analysed program becomes the current program of the simulation
            // service.
            compiler.CompletedAnalysis += (object _, ProgramItem programItem) =>
            {
                simulationService.SetCurrentProgram(programItem.Program);
            };
        }
    }
}
