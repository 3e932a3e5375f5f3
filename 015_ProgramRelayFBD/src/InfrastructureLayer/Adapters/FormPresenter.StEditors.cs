using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CommandProcessor;
using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.ST;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.DomainLayer.ST;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Simulation;
using ProgramRelayFBD.InfrastructureLayer.Details;
using StParser;
using STContext.Messages.Commands;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    /// <summary>
    /// The tabs of the ST editors: what is typed in them, the errors of their sources and the
    /// simulation of their function or function block on its own.
    /// </summary>
    public sealed partial class FormPresenter
    {
        /// <summary>
        /// The text of each open ST editor becomes the source of its function or function block.
        /// </summary>
        internal void SaveStEditors()
        {
            foreach (var tab in _view.DockManager.DocumentManager.Documents.Select(item => item.Client).OfType<ST.EditorAdapter>())
            {
                _stContextProcessor.Handle(new SaveFunctionCommand(((ST.Document)tab.Document).CodeElementId)).ThrowIfCommandExecutedWithException();
            }
        }

        /// <summary>
        /// Analyses the function or function block and opens its editor at its first error.
        /// </summary>
        internal void ShowStError(Guid calledProgramElementId)
        {
            if (!(_stContextProcessor.Handle(new AnalizeFunctionCommand(calledProgramElementId)) is ErrorResult { Exception: ParsingException error }))
            {
                return;
            }

            var selection = new TextSelectionData(error.Line, error.Column, error.Line, error.Column + error.Length);
            var navigateService = new NavigateService(_editCalledProgramElementService, _stContextProcessor, this);
            if (_stFunctionBlockRepo.LoadByUniqueId(calledProgramElementId) != null)
                navigateService.NavigateByFunctionBlockUid(calledProgramElementId, selection);
            else
                navigateService.NavigateByFunctionUid(calledProgramElementId, selection);
        }

        /// <summary>
        /// The tab of an ST editor, which in the simulation runs its function or function block on
        /// its own: the simulator's commands step, start, pause and reset it with the timer of the
        /// tab.
        /// </summary>
        private sealed class StEditorTab : ST.EditorAdapter, IViewSimulation, IAsyncCommand
        {
            private readonly FormPresenter _presenter;
            private readonly SimulationTimer _timer = new SimulationTimer();

            public StEditorTab(FormPresenter presenter, System.Windows.UIElement editor, ST.Document document)
                : base(editor, document)
            {
                _presenter = presenter;
            }

            private Guid CodeElementId => ((ST.Document)Document).CodeElementId;

            private SimulationParameters Parameters => _presenter._simulationParametersRepository.LoadByCodeElementId(CodeElementId);

            public int SimulationTimerInterval => _timer.TimerInterval;

            public uint ValueCycleMsWithScale => Parameters.ValueCycleMsWithScale;

            public ScaleTimeCycle ScaleTimeCycle
            {
                get => Parameters.ScaleTimeCycle;
                set => Parameters.ScaleTimeCycle = value;
            }

            public uint MaxTimeCycleWithScale => Parameters.MaxTimeCycleWithScale;

            public ICycleTimeArbiter ElementWithMinCycleTime => Parameters.ElementWithMinCycleTime;

            public uint ValueCycleMs
            {
                get => Parameters.ValueCycleMs;
                set => Parameters.ValueCycleMs = value;
            }

            public TimeSpan CurrentTime => _presenter._timeSource.GetCurrentTime();

            public bool IsSimulatorEnabled => Parameters.IsEnabled;

            public bool IsTimerSimulatorEnabled => _timer.TimerEnabled;

            public DateTime GetCurrentDateTime() => _presenter._view.GetSimulatorDateTimeProvider().GetCurrentDateTime();

            public Task ResetSimulator(IFormView mainForm) => _presenter._resetSimulationService.Reset(null, CodeElementId, _timer);

            public void DisableModeSimulator() => _presenter._disableSimulationModeService.Disable(CodeElementId, _timer);

            /// <summary>
            /// The timer's steps run on the thread of the window.
            /// </summary>
            public Task EnableModeSimulatorAsync(IFormView mainForm)
            {
                _presenter._enableSimulationModeService.EnableSimulationMode(this, CodeElementId, SynchronizationContext.Current, _timer);
                return Task.CompletedTask;
            }

            public void PauseSimulator() => _presenter._pauseSimulationService.Pause(CodeElementId, _timer);

            public Task RunSimulateStep() => _presenter._runSimulationStepService.Run(CodeElementId, _timer);

            public void StartRuntimeModeSimulator() => _presenter._startRuntimeModeService.Start(_timer);

            public void ChangeSimulationTimerInterval(int newSimulationTimerInterval) => _timer.TimerInterval = newSimulationTimerInterval;

            public void StopSimulator() => _timer.Stop();

            Task IAsyncCommand.ExecuteAsync(CancellationToken token) => RunSimulateStep();

            protected override void Dispose(bool disposing)
            {
                if (disposing)
                    _timer.Dispose();
                base.Dispose(disposing);
            }
        }
    }
}
