/*
 * Runs a compiled user program step by step in simulated time for the scheme editor and keeps a
 * watch panel's variable values in step with it. Each simulation-timer tick is posted to the
 * synchronization context captured at construction. There, a step advances the time source by one
 * cycle and runs the step command through the simulation controller, recording any time-interval
 * events it raises as intermediate points. Value edits made in the watch panel are held as
 * before-compile commands and applied to the next program, and after-compile commands drain in
 * FIFO order. Watch-panel reads need a current program set through SetCurrentProgram, and Stop
 * clears that program again.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DomainTemplates;
using Nevron;
using Nevron.Dom;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.General.Interfaces;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.Commands;
using ProgramRelayFBD.ApplicationLayer.Simulation;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.DomainLayer.Simulation;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.ApplicationLayer.SchemeEditor
{
    using IDateTimeProvider = ProgramRelayFBD.ApplicationLayer.Simulation.IDateTimeProvider;

    public sealed class DrawingSimulationService : IDisposable, ISelectableElement, INService, INReferenceProvider, IValueShapeBackgroundService,
        IAddCompileCommandService
    {
        private readonly IDateTimeProvider _dateTimeProvider;
        /// <summary>
        /// Simulated milliseconds added to the time source before every step;
        /// ExecuteSimulatorStepCommand reads the field directly, so the scale does not affect it.
        /// </summary>
        private uint valueCycleMs = 100;
        /// <summary>
        /// Starts unbounded; the MaxTimeCycle setter keeps it at MinTimeCycle or more.
        /// </summary>
        private uint maxTimeCycle = uint.MaxValue;
        private ScaleTimeCycle scaleTimeCycle = ScaleTimeCycle.Ms;
        private ServiceStatus _status = ServiceStatus.Unknown;
        
        public const uint MinTimeCycle = 1;

        private bool _disposed;
        private bool enabledClock;
        
        private readonly List<ICanceledCommand<ProgramCode>> _beforeCompileCommands;
        private readonly Queue<ICommand<ProgramCode>> _afterCompileCommands;
        private readonly DebuggingSettingsViewModel _simulatorSettings;
        private readonly IWatchPanelPresenter _variablesWatchPresenter;

        private ProgramCode _currentProgram;
        private IAsyncCommand _commandStepSimulator;
        private readonly SynchronizationContext _syncContext;
        private ICycleTimeArbiter _elementWithMinCycleTime;
        private readonly IntermediateSimulatorTool _intermediateSimulatorTool;
        private IStatusBarOwner _statusBarOwner;
        private ISimulationController _simulationController;
        private readonly ITimeSource _timeSource;
        private readonly ISimulationTimer _simulationTimer;
        private readonly IVariableSource _variableSource;
        internal event EventHandler? CurrentDateTimeChanged;

        public ICycleTimeArbiter ElementWithMinCycleTime
        {
            get => _elementWithMinCycleTime;
            set => _elementWithMinCycleTime = value;
        }

        internal FormatValue FormatIntegerValue => _simulatorSettings.FormatValue;

        internal bool EnabledClock
        {
            get => enabledClock;
            set => enabledClock = value;
        }

        internal TimeSpan CurrentTime => _timeSource.GetCurrentTime();

        internal ScaleTimeCycle ScaleTimeCycle
        {
            get => scaleTimeCycle;
            set => scaleTimeCycle = value;
        }

        /// <summary>
        /// Integer division by the scale's numeric value truncates; for example, if the scale's
        /// value were 1000, a MaxTimeCycle of 2500 would give 2.
        /// </summary>
        internal uint MaxTimeCycleWithScale => MaxTimeCycle / (uint)scaleTimeCycle;

        internal uint MaxTimeCycle
        {
            get => maxTimeCycle;
            // Clamps to at least MinTimeCycle, so assigning 0 stores 1.
            set => maxTimeCycle = Math.Max(value, MinTimeCycle);
        }

        /// <summary>
        /// Same truncating division as MaxTimeCycleWithScale, applied to the step length.
        /// </summary>
        internal uint ValueCycleMsWithScale => ValueCycleMs / (uint)scaleTimeCycle;

        internal uint ValueCycleMs
        {
            get => valueCycleMs;
            set => valueCycleMs = value;
        }

        #region INService Members

        /// <summary>
        /// True only between Start and Stop, since Stop returns the status to Unknown.
        /// </summary>
        public bool Enabled => _status == ServiceStatus.Active;

        internal IWatchPanelPresenter WatchPanelPresenter => _variablesWatchPresenter;

        public IAsyncCommand SimulateStepCommand
        {
            get => _commandStepSimulator;
            // Null is rejected, and the constructor seeds AsyncActionCommand.Empty, so the step
            // command is never null.
            set => _commandStepSimulator = value ?? throw new ArgumentNullException(nameof(value));
        }

        internal DrawingSimulationService(
            DebuggingSettingsViewModel simulatorSettings, IWatchPanelPresenter variablesWatchPresenter,
            IDateTimeProvider dateTimeProvider,
            IStatusBarOwner statusBarOwner, ISimulationController simulationController, ITimeSource timeSource, 
            ISimulationTimer simulationTimer, IVariableSource variableSource)
        {
            _dateTimeProvider = dateTimeProvider ?? throw new ArgumentNullException(nameof(dateTimeProvider));
            _statusBarOwner = statusBarOwner;
            _simulationController = simulationController;
            _timeSource = timeSource;
            _simulatorSettings = simulatorSettings ?? throw new ArgumentNullException(nameof(simulatorSettings));
            _beforeCompileCommands = new List<ICanceledCommand<ProgramCode>>();
            _afterCompileCommands = new Queue<ICommand<ProgramCode>>();
            _variablesWatchPresenter =
                variablesWatchPresenter ?? throw new ArgumentNullException(nameof(variablesWatchPresenter));
            _commandStepSimulator = AsyncActionCommand.Empty;
            // Timer ticks are later marshalled to whatever context is current here, so the step
            // runs on the constructing thread's context rather than on the timer's thread.
            _syncContext = SynchronizationContext.Current;
            _intermediateSimulatorTool = new IntermediateSimulatorTool(timeSource, dateTimeProvider);
            _simulationTimer = simulationTimer;
            _variableSource = variableSource;
            // Every tick arrives through OnTimerCallback, which forwards it to OnPostCallback only
            // while the timer is enabled.
            _simulationTimer.RegisterNewCallback(OnTimerCallback);
            _dateTimeProvider.ResetTo(DateTime.Now);

            // Both subscriptions are removed again in Dispose.
            variablesWatchPresenter.VariableWasAddedFromPanel += OnVariableWasAddedFromWatchPanel;
            variablesWatchPresenter.VariableValueChangedByUser += OnVariableValueChangedFromWatchPanel;
        }

        private void OnVariableWasAddedFromWatchPanel(object? sender, ObservedVariableAddedEventArgs e)
        {
            // A variable can only be read against a compiled program, so a panel addition before
            // SetCurrentProgram fails.
            if (_currentProgram == null)
                throw new InvalidOperationException(Resources.UserProgramWasNotCompiled);

            var variableValue = GetVariableValue(e.Variable, _currentProgram);
            if (e.Variable is IArrayVariableInfo)
            {
                // Array values may come wrapped in VariableValueAsArray or as a bare object[]; any
                // other value becomes null.
                var arrayValue = variableValue is VariableValueAsArray varValue
                    ? varValue.Value
                    : variableValue as object[];
                _variablesWatchPresenter.InitializeArrayVariableValue(e.Variable, arrayValue);
            }
            else
            {
                _variablesWatchPresenter.InitializeStandardVariableValue(e.Variable, variableValue);
            }
        }

        private void OnVariableValueChangedFromWatchPanel(object? sender, ObservedVariableValueChangedEventArgs e)
        {
            // The edit is not applied immediately; it waits until ExecuteBeforeCompileCommands
            // runs against the next program.
            AddBeforeCompileCommand(new WatchListVariableValueCommitCommand(e.Variable, e.Value));
        }

        private void OnTimerCallback()
        {
            // Ticks that arrive after the timer was disabled are dropped instead of queuing
            // another step.
            if (!_simulationTimer.TimerEnabled)
                return;
            _syncContext.Post(OnPostCallback, null);
        }

        internal void ResetTime()
        {
            _timeSource.ResetTime();
        }

        internal void StepTime(uint interval)
        {
            _timeSource.StepTime(interval);
        }

        internal uint GetTime() => _timeSource.GetCurrentTimeInMs();

        public void AddBeforeCompileCommand(ICanceledCommand<ProgramCode> command)
        {
            // IndexOf uses the command's equality, so an equal command already waiting is
            // cancelled and replaced. The new one then goes to the end of the list, and only the
            // latest of two equal edits executes.
            int index = _beforeCompileCommands.IndexOf(command);
            if (index >= 0)
            {
                _beforeCompileCommands[index].Cancel();
                _beforeCompileCommands.RemoveAt(index);
            }

            _beforeCompileCommands.Add(command);
        }

        internal void ExecuteBeforeCompileCommands(ProgramCode program)
        {
            // Watch entries the user modified are first reset from the program's current values,
            // then the queued commands run in insertion order and the list is emptied.
            ResetModifiedVariableValues();
            foreach (var command in _beforeCompileCommands)
            {
                command.Execute(program);
            }

            _beforeCompileCommands.Clear();
            return;

            void ResetModifiedVariableValues()
            {
                var modifiedVars = _variablesWatchPresenter.GetModifiedVariables().ToArray();
                // Array and standard variables use different presenter reset calls, so the
                // modified set is split by kind.
                var modifiedArrayVars = modifiedVars.Where(item => item is IArrayVariableInfo).ToArray();
                
                foreach (var variable in modifiedVars.Except(modifiedArrayVars))
                {
                    var valueBeforeUserModification = GetVariableValue(variable, program);
                    _variablesWatchPresenter.ResetStandardVariableValueIfModified(variable, valueBeforeUserModification);
                }

                foreach (var variable in modifiedArrayVars)
                {
                    // When the value is not a VariableValueAsArray, null is passed as the array
                    // value.
                    var variableValueAsArray = GetVariableValue(variable, program) as VariableValueAsArray;
                    _variablesWatchPresenter.ResetArrayVariableValueIfModified(variable, variableValueAsArray?.Value);
                }
            }
        }

        public void AddAfterCompileCommand(ICommand<ProgramCode> command)
        {
            _afterCompileCommands.Enqueue(command);
        }
        
        internal void ExecuteAfterCompileCommands(ProgramCode program)
        {
            // The queue drains completely in FIFO order; commands enqueued while the loop runs are
            // executed in the same call.
            while (_afterCompileCommands.Count > 0)
            {
                _afterCompileCommands.Dequeue().Execute(program);
            }
        }

        public DateTime GetDate() => _dateTimeProvider.GetCurrentDateTime();

        // Get the service status
        public ServiceStatus Status => _status;

        public string Name
        {
            get => "DrawingSimulationService";
            // The name is fixed and assignments are ignored.
            set { }
        }

        // Start the service
        public void Start()
        {
            // Start is idempotent; a fresh start restarts simulated time from zero with the clock
            // disabled.
            if (_status == ServiceStatus.Active)
                return;

            _timeSource.ResetTime();
            enabledClock = false;
            _status = ServiceStatus.Active;
        }

        // Stop the service
        public void Stop()
        {
            // Stop only acts when active. It halts the timer, drops the program, resets watch
            // values and cancels pending before-compile commands, but queued after-compile
            // commands are kept.
            if (_status != ServiceStatus.Active) return;
            _simulationTimer.Stop();
            _currentProgram = null;
            ResetWatchList();
            CancelCompilationCommands();
            _status = ServiceStatus.Unknown;
        }

        // Pause the service  
        public void Pause()
        {
            // Pausing is a full stop, so resuming restarts time at zero and needs a current
            // program set again.
            Stop();
        }

        //Resume the service
        public void Resume()
        {
            Start();
        }

        // Restart the service
        public void Restart()
        {
            Start();
        }

        #endregion

        public void SetShapeBackgroundAsModified(ShapeValue shape)
        {
            // Background highlighting only happens when the settings enable it; the configured
            // colour value is cast to Color.
            if (!_simulatorSettings.IsChangeBackgroundValue)
                return;

            shape.SetBackgroundColor((Color)_simulatorSettings.ColorBackgroundValue.Value!);
        }

        public void SetShapeBackgroundAsUnmodified(ShapeValue shape)
        {
            if (!_simulatorSettings.IsChangeBackgroundValue)
                return;

            shape.SetBackgroundColor(NativeMethods.backgroundColorDefault);
        }

        internal IRealVariable GetVariable(IVariableDescriptor variableDescriptor)
        {
            if (variableDescriptor == null) throw new ArgumentNullException(nameof(variableDescriptor));

            if (_currentProgram == null)
                throw new InvalidOperationException(Resources.UserProgramWasNotCompiled);

            // The descriptor resolves its variable against the currently compiled program.
            return variableDescriptor.GetVariable(_currentProgram);
        }

        internal void SetCurrentProgram(ProgramCode program)
        {
            _currentProgram = program;
        }

        internal void AddVariablesToWatchList(IEnumerable<BaseVariableInfo> variableDescriptors)
        {

            // An array element whose parent id is Guid.Empty has no owning array and is skipped.
            bool IsNonValidArrayElement(BaseVariableInfo variable)
            {
                return variable is IArrayElementVariableInfo item && item.ParentUniqueId == Guid.Empty;
            }

            // Without a compiled program no values can be read, so the whole call fails before any
            // variable is added.
            if (_currentProgram == null)
                throw new InvalidOperationException(Resources.VariableNotAdded);

            foreach (var variableInfo in variableDescriptors)
            {
                if (IsNonValidArrayElement(variableInfo))
                    continue;

                var variableValue = GetVariableValue(variableInfo, _currentProgram);
                // Array variables get their element list from the variable info itself when it is
                // an input/output array, otherwise from the variable source by UniqueId;
                // non-arrays get null and are added as standard variables.
                var elements = variableInfo is IArrayVariableInfo
                    ? variableInfo is IArrayInputOutputVariableInfo arrayVariableInfo
                        ? arrayVariableInfo.GetElements().OfType<BaseVariableInfo>()
                        : _variableSource.GetArrayElements(variableInfo.UniqueId).OfType<BaseVariableInfo>()
                    : null;

                if (elements != null)
                {
                    _variablesWatchPresenter.AddArrayVariable(variableInfo, elements);
                    var arrayValue = variableValue is VariableValueAsArray varValue
                        ? varValue.Value
                        : variableValue as object[];
                    _variablesWatchPresenter.InitializeArrayVariableValue(variableInfo, arrayValue);
                }
                else
                {
                    _variablesWatchPresenter.AddStandardVariable(variableInfo);
                    _variablesWatchPresenter.InitializeStandardVariableValue(variableInfo, variableValue);
                }
            }
        }

        internal void ResetWatchList()
        {
            _variablesWatchPresenter.ResetVariableValuesToDefault();
        }

        internal async Task RunSimulateStep()
        {
            // Runs the same step as a timer tick but lets failures propagate to the caller instead
            // of the status bar.
            await ExecuteSimulatorStepCommand().WithAggregatedExceptions();
        }

        public DateTime GetCurrentDateTime()
        {
            return _dateTimeProvider.GetCurrentDateTime();
        }

        public void SortIntermediatePoints()
        {
            _intermediateSimulatorTool.ReorderResults();
        }

        public void AddControlPoint(uint timeInterval)
        {
            // The true flag marks a control point; AddIntermediatePoint passes false.
            _intermediateSimulatorTool.AddResult(timeInterval, true);
        }

        public void AddIntermediatePoint(uint timeInterval, uint currentTime)
        {
            _intermediateSimulatorTool.AddResult(timeInterval, currentTime, false);
        }

        public void AddIntermediatePoint(DateTime dateTime)
        {
            _intermediateSimulatorTool.AddResult(dateTime);
        }

        public IEnumerable<uint> RunIntermediateStep(uint timeInterval)
        {
            return _intermediateSimulatorTool.Step(timeInterval);
        }

        #region IDisposable members

        public void Dispose()
        {
            // Dispose is idempotent; the timer is disposed only if it implements IDisposable.
            if (_disposed)
                return;

            (_simulationTimer as IDisposable)?.Dispose();

            _variablesWatchPresenter.VariableWasAddedFromPanel -= OnVariableWasAddedFromWatchPanel;
            _variablesWatchPresenter.VariableValueChangedByUser -= OnVariableValueChangedFromWatchPanel;

            _disposed = true;
        }

        #endregion

        #region Implementation of ISelectableElement

        public string Title => Resources.SimulatorTitle;

        public object GetSelectableElementProperty() => this;

        /// <summary>
        /// No references are provided; every request throws.
        /// </summary>
        public object? ProvideReference(Type referenceType) => throw new NotSupportedException();

        #endregion

        private void CancelCompilationCommands()
        {
            // Each waiting command is cancelled before the list is cleared, so none of them can
            // run against a later program.
            _beforeCompileCommands.ForEach(item =>
            {
                item.Cancel();
            });
            _beforeCompileCommands.Clear();
        }

        /// <summary>
        /// This is async void on the posted context, so every failure must be caught here.
        /// ObjectDisposedException is ignored, and UpdateDueTime is reached only when the step
        /// completes without an exception.
        /// </summary>
        private async void OnPostCallback(object? state)
        {
            try
            {
                await ExecuteSimulatorStepCommand().WithAggregatedExceptions();
                _simulationTimer.UpdateDueTime();
            }
            catch (ObjectDisposedException)
            {
            }
            catch (AggregateException ex)
            {
                // Errors arriving after the timer was stopped are not reported.
                if (!_simulationTimer.TimerEnabled)
                    return;
                var flattenException = ex.Flatten().GetBaseException();
                // Compiler errors show only their message; any other base exception is shown in
                // full with its stack trace.
                _statusBarOwner.SetExclamationMessage(flattenException is CompilerException exception
                    ? exception.Message
                    : flattenException.ToString());
            }
        }
        
        private async Task ExecuteSimulatorStepCommand()
        {
            // Each step gets its own cancellation source, which is handed to the controller and
            // disposed when the step ends.
            var cancellationSource = new CancellationTokenSource();
            var token = cancellationSource.Token;
            // While the step runs, every TimeIntervalActivatedEvent is recorded as an intermediate
            // point at the time source's current millisecond value.
            var registered = DomainEvents.RegisterHandler<TimeIntervalActivatedEvent>(ev =>
                    AddIntermediatePoint(ev.Interval, _timeSource.GetCurrentTimeInMs()));
            try
            {
                // Each step runs one cycle later in the simulated time.
                StepTime(valueCycleMs);
                await _simulationController
                    .RunSimulationStep(() => _commandStepSimulator.ExecuteAsync(token), cancellationSource)
                    .WithAggregatedExceptions();
            }
            catch (AggregateException aggregateException)
            {
                // All exceptions are swallowed once cancellation was requested. Otherwise only
                // OperationCanceledException is; Handle rethrows any others in a new
                // AggregateException.
                aggregateException.Flatten().Handle(item => token.IsCancellationRequested || item is OperationCanceledException);
            }
            finally
            {
                cancellationSource.Dispose();
                // Disposing the registration in finally unhooks the event handler even when the
                // step fails, so later events are not recorded against a finished step.
                registered.Dispose();
            }
        }

        /// <summary>
        /// Returns the variable's simulator value, or its default value when the variable cannot be
        /// resolved or resolving it throws.
        /// </summary>
        private static object GetVariableValue(BaseVariableInfo variableInfo, ProgramCode program)
        {
            try
            {
                var var = variableInfo.GetRealVariable(program);
                return var != null ? var.ValueSimulator : variableInfo.DefaultValue.Value!;
            }
            catch
            {
                return variableInfo.DefaultValue.Value!;
            }
        }
    }
}
