/*
 * Runs an online debugging session against a device program. Attaching starts a loop that keeps
 * syncing the current command block with the device and redrawing the view. Domain events raised
 * during the session (debug values added or removed, array read or write commands created, rebuild
 * requests) each trigger a rebuild of that command block. Two cancellation sources are shared. The
 * window-update source ends the loop and any pending rebuild. The command-block source is swapped
 * on every rebuild, so a newer request cancels an older one still waiting on its delay. Each
 * rebuild stores the new block as current and derives a reset block from the previous one.
 */
using Nevron.Dom;
using Nevron.Diagram;
using System;
using System.Collections.Generic;
using System.Linq;
using Jalmenex.Compiling;
using System.Threading;
using System.Threading.Tasks;
using Jalmenex.General;
using Jalmenex.OnlineDebugOpenHost;
using ProgramRelayFBD.ApplicationLayer.Simulation;
using ProgramRelayFBD.DomainLayer.Simulation;
using DomainTemplates;
using Jalmenex.OnlineDebugOpenHost.Commands;
using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.ApplicationLayer.ST;
using ProgramRelayFBD.DomainLayer.ST.Events;
using Jalmenex.Compiling.OnlineDebugging;
using ProgramRelayFBD.DomainLayer.OnlineDebugging;
using ProgramRelayFBD.DomainLayer.OnlineDebugging.Events;
using ProgramRelayFBD.InfrastructureLayer;
using ProgramRelayFBD.Macroes;
using System.Runtime.ExceptionServices;
using System.IO;

namespace ProgramRelayFBD.ApplicationLayer.OnlineDebugging;

/// <summary>
/// Also serves as the value-shape background service: it colours shapes according to the debug
/// settings.
/// </summary>
internal sealed class DrawingOnlineDebuggingService : IDrawingOnlineDebuggingService, IValueShapeBackgroundService
{
    public string Name { get; set; } = "DrawingOnlineDebuggingService";

    private ServiceStatus _status;
    private readonly Jalmenex.Compiling.ProgramItem _programItem;
    private readonly ITaskManager _taskManager;
    /// <summary>
    /// Replaced on every attach, and cancelled by the caller's token, Pause and Stop. A
    /// registration in each rebuild ties its cancellation to the rebuild's own source, so
    /// cancelling it also stops a rebuild that is still in progress.
    /// </summary>
    private CancellationTokenSource _updateWindowCancellation;
    /// <summary>
    /// Null until the first rebuild. Each rebuild swaps in a fresh source and cancels the one it
    /// replaced, which debounces rapid rebuild requests.
    /// </summary>
    private CancellationTokenSource? _updateCommandBlockCancellation;
    private readonly AllowedOnlineDebugMode _allowedOnlineDebugMode;
    private readonly DebuggingSettingsViewModel _debugSettings;
    private bool _disposed;
    private readonly IVisibleElementSpecification _visibleElementSpecification;
    private readonly DebugValueRepository _debugValueRepository;
    private readonly IDomainEventHandler<FunctionBuildingStartedEvent> _stFunctionBuildingEventHandler;
    private readonly IDomainEventHandler<FunctionBlockBuildingStartedEvent> _stFunctionBlockBuildingEventHandler;
    private readonly BuildCommandBlockService _buildProgramCommandBlockService;
    private readonly SetPinShapeStyleService _setPinShapeStyleService;
    private readonly IArrayElementsWriteCommandsRepository _arrayElementsWriteCommandsRepository;

    public DrawingOnlineDebuggingService(
        Jalmenex.Compiling.ProgramItem programItem,
        ITaskManager taskManager,
        AllowedOnlineDebugMode allowedOnlineDebugMode,
        DebuggingSettingsViewModel debugSettings,
        IVisibleElementSpecification visibleElementSpecification,
        DebugValueRepository debugValueRepository,
        SetPinShapeStyleService setPinShapeStyleService,
        OrderByCommandsCategoryService orderByCommandsCategoryService,
        IDomainEventHandler<FunctionBuildingStartedEvent> stFunctionBuildingEventHandler,
        IDomainEventHandler<FunctionBlockBuildingStartedEvent> stFunctionBlockBuildingEventHandler,
        IArrayElementsWriteCommandsRepository arrayElementsWriteCommandsRepository
     )
    {
        _status = ServiceStatus.Stopped;

        _programItem = programItem;
        _taskManager = taskManager;
        _allowedOnlineDebugMode = allowedOnlineDebugMode;
        _updateWindowCancellation = new CancellationTokenSource();
        _debugSettings = debugSettings;
        _visibleElementSpecification = visibleElementSpecification;
        _debugValueRepository = debugValueRepository;
        _stFunctionBuildingEventHandler = stFunctionBuildingEventHandler;
        _stFunctionBlockBuildingEventHandler = stFunctionBlockBuildingEventHandler;
        // The block builder is created here around the injected ordering service and reused for
        // every rebuild and reset calculation.
        _buildProgramCommandBlockService = new BuildCommandBlockService(orderByCommandsCategoryService);
        _setPinShapeStyleService = setPinShapeStyleService;
        _arrayElementsWriteCommandsRepository = arrayElementsWriteCommandsRepository ?? throw new ArgumentNullException(nameof(arrayElementsWriteCommandsRepository));
    }

    public async Task AttachToDeviceProgram(IOnlineDebuggingSchemeView debuggingSchemeView, CancellationToken token)
    {
        Start();

        // отменяем обновление окна, если оно еще не было отменено, и заменяем новой переменной
        CancellationTokenSource windowUpdateCancellation = Interlocked.Exchange(ref _updateWindowCancellation, new CancellationTokenSource());
        // The previous session's source is cancelled and disposed. This ends any loop or rebuild
        // that is still bound to it before the new session begins.
        windowUpdateCancellation.TryCancel();
        windowUpdateCancellation.Dispose();

        using CancellationTokenRegistration registration = token.Register(() => _updateWindowCancellation.TryCancel());
        using IDisposable? fixValueWasRemovedRegistration = DomainEvents.RegisterHandler((FixDebugValueWasRemovedFromRepositoryEvent _) =>
        {
            OnFixDebugValueWasRemovedFromRepository(debuggingSchemeView);
        });
        using IDisposable? valueWasAddedRegistration = DomainEvents.RegisterHandler((DebugValueWasAddedToRepositoryEvent @event) =>
        {
            OnDebugValueWasAddedToRepository(@event, debuggingSchemeView);
        });
        using IDisposable? commandBlockRebuildRequestedRegistration = DomainEvents.RegisterHandler((CommandBlockRebuildRequestedEvent _) =>
        {
            OnCommandBlockRebuildRequested(debuggingSchemeView);
        });
        using IDisposable? arrayElementsReadCommandsCreatedRegistration = DomainEvents.RegisterHandler((ArrayElementsReadCommandsCreatedEvent @event) =>
        {
            OnArrayElementsReadCommandsCreated(@event);
        });
        using IDisposable? arrayElementsWriteCommandsCreatedRegistration = DomainEvents.RegisterHandler((ArrayElementsWriteCommandsCreatedEvent @event) =>
        {
            OnArrayElementsWriteCommandsCreated(@event, debuggingSchemeView);
        });

        // The token is read after the swap so the loop watches this session's source. The event
        // handlers registered above stay active only until this method returns, because their
        // using declarations dispose them once the loop ends.
        CancellationToken updateWindowToken = _updateWindowCancellation.Token;
        _allowedOnlineDebugMode.StartProgram();

        // принудительно обновляем командный блок, чтобы корректно работало отображение значений перед входом в отладку
        await UpdateCurrentCommandBlock(debuggingSchemeView, 0).WithAggregatedExceptions();

        // Completes only when the window source is cancelled, so the whole session lives inside
        // this await.
        await UpdateVisibleWindowWithDelayAsync(debuggingSchemeView, updateWindowToken).WithAggregatedExceptions();
    }

    /// <summary>
    /// Pause cancels the running loop, which lets AttachToDeviceProgram return and drop its event
    /// handlers.
    /// </summary>
    public void DetachFromDeviceProgram()
    {
        _allowedOnlineDebugMode.StopProgram();
        Pause();
    }

    /// <summary>
    /// Debounced rebuild. For example, two calls 100 ms apart with a 300 ms delay: the second swaps
    /// the source and cancels the first. The first call's delayed start then fails or sees its
    /// token cancelled, so it returns silently, and only the second call compiles and builds a
    /// block.
    /// </summary>
    public async Task UpdateCurrentCommandBlock(IOnlineDebuggingSchemeView drawingView, int delayMs = 300)
    {
        // The event handlers below treat this cancellation as a quiet exit when the session window
        // is already closed.
        if (_updateWindowCancellation.IsCancellationRequested)
        {
            throw new OperationCanceledException();
        }

        CancellationToken windowToken = _updateWindowCancellation.Token;

        // отменяем обновление командного блока, если оно еще не было отменено, и заменяем новой переменной
        CancellationTokenSource? commandBlockUpdateCancellation = Interlocked.Exchange(ref _updateCommandBlockCancellation, new CancellationTokenSource());
        // The replaced source is only cancelled here. The using in the call that created it
        // disposes it when that call finishes.
        commandBlockUpdateCancellation?.TryCancel();

        using CancellationTokenSource cancellation = _updateCommandBlockCancellation;
        using CancellationTokenRegistration registration = windowToken.Register(
            () => cancellation.Cancel()
        );
        using IDisposable? functionDeclarationsStubGeneratedRegistration = DomainEvents.RegisterHandler<FunctionBuildingStartedEvent>(_stFunctionBuildingEventHandler.Handle)
            .Union(DomainEvents.RegisterHandler<FunctionBlockBuildingStartedEvent>(_stFunctionBlockBuildingEventHandler.Handle));

        var token = cancellation.Token;

        // A delay that was interrupted or superseded ends the call without an error and without
        // touching the current block.
        if (!await _taskManager.StartTaskWithDelayAsync(delayMs, cancellation).WithAggregatedExceptions() || token.IsCancellationRequested)
        {
            return;
        }

        // The visible elements and debug commands are cleared before compiling, so the new block
        // is built only from what this compile registers.
        _visibleElementSpecification.Reset();
        _allowedOnlineDebugMode.ClearDebugCommands();
        try
        {
            // The ST function and function-block building handlers registered above are active
            // only for this call, so building events raised during this compile reach them.
            await drawingView.CompilePrograms(_programItem, token).WithAggregatedExceptions();

            token.ThrowIfCancellationRequested();

            // вычисление необходимых команд
            CommandBlock previousBlock = _allowedOnlineDebugMode.GetCurrentCommandBlock();
            // Pending array writes must be added before BuildCurrentCommandBlock so the block
            // includes them. Single writes are cleared from the repository just after being placed
            // in a block, so they go out once. Fix writes stay in the repository and are added
            // again on every full rebuild.
            ApplyPendingArrayWriteCommands();
            CommandBlock command = _allowedOnlineDebugMode.BuildCurrentCommandBlock(_buildProgramCommandBlockService);
            _allowedOnlineDebugMode.SetCurrentCommandBlock(command);
            _arrayElementsWriteCommandsRepository.ClearSingleWriteCommands();
            // The reset block is computed from the old and new blocks, so commands that were
            // dropped can be undone on the device.
            _allowedOnlineDebugMode.SetCommandBlockForReset(
                _buildProgramCommandBlockService.CalculateCommandBlockForReset(previousBlock, command)
            );
        }
        catch (Exception ex) when (ex is not OperationCanceledException)
        {
            // A failure that happens while the token is cancelled is reported as a cancellation.
            // Any other failure is rethrown unchanged.
            token.ThrowIfCancellationRequested();
            throw;
        }
    }

    /// <summary>
    /// Same debounce and cancellation rules as UpdateCurrentCommandBlock. It skips compiling,
    /// clearing visible elements and debug commands, and adding pending array writes, so it
    /// rebuilds from the commands already held.
    /// </summary>
    public async Task UpdateCurrentCommandBlockWithoutRecompiling(int delayMs = 300)
    {
        if (_updateWindowCancellation.IsCancellationRequested)
        {
            throw new OperationCanceledException();
        }

        CancellationToken windowToken = _updateWindowCancellation.Token;

        // отменяем обновление командного блока, если оно еще не было отменено, и заменяем новой переменной
        CancellationTokenSource? commandBlockUpdateCancellation = Interlocked.Exchange(ref _updateCommandBlockCancellation, new CancellationTokenSource());
        commandBlockUpdateCancellation?.TryCancel();

        using CancellationTokenSource cancellation = _updateCommandBlockCancellation;
        using CancellationTokenRegistration registration = windowToken.Register(
            () => cancellation.Cancel()
        );

        var token = cancellation.Token;

        if (!await _taskManager.StartTaskWithDelayAsync(delayMs, cancellation).WithAggregatedExceptions() || token.IsCancellationRequested)
        {
            return;
        }

        try
        {
            token.ThrowIfCancellationRequested();

            // вычисление необходимых команд
            CommandBlock previousBlock = _allowedOnlineDebugMode.GetCurrentCommandBlock();
            CommandBlock command = _allowedOnlineDebugMode.BuildCurrentCommandBlock(_buildProgramCommandBlockService);
            _allowedOnlineDebugMode.SetCurrentCommandBlock(command);
            _allowedOnlineDebugMode.SetCommandBlockForReset(
                _buildProgramCommandBlockService.CalculateCommandBlockForReset(previousBlock, command)
            );
        }
        catch (Exception ex) when (ex is not OperationCanceledException)
        {
            token.ThrowIfCancellationRequested();
            throw;
        }
    }

    /// <summary>
    /// Stop cancels and disposes the window source before the mode leaves debugging.
    /// </summary>
    public void DisableDebugMode()
    {
        Stop();
        _allowedOnlineDebugMode.ExitFromDebugMode();
    }

    /// <summary>
    /// Yields the program's elements that are present on the active layer. A macro input is
    /// replaced by its parent element, found by unique id. Macro outputs are skipped. A parent
    /// shared by several macro inputs is yielded once for each of them.
    /// </summary>
    public IEnumerable<Element> GetAssembledElementsFromDocument(NDrawingDocument document)
    {
        foreach (Element element in _programItem.Elements.OfType<Element>())
        {
            if (element is MacroInput macroInput)
            {
                if (document.ActiveLayer.GetChildFromUniqueId(macroInput.UniqueIdParentElement) is Element item)
                {
                    yield return item;
                }

                continue;
            }

            if (element is MacroOutput)
            {
                continue;
            }

            // Membership is tested with == against every node of the active layer.
            if (document.ActiveLayer.Nodes.Any(item => item == element))
            {
                yield return element;
            }
        }
    }

    public object ProvideReference(Type referenceType)
    {
        // Every call throws; this service provides no references.
        throw new NotSupportedException();
    }

    public void Start()
    {
        // Only sets the status. It neither recreates the window source nor starts the loop;
        // AttachToDeviceProgram does both.
        _status = ServiceStatus.Running;
    }

    public void Stop()
    {
        if (_status == ServiceStatus.Stopped)
        {
            return;
        }

        // Cancelling ends the loop and any rebuild bound to it. Disposal happens only here and in
        // Dispose; Pause does not dispose.
        _updateWindowCancellation.TryCancel();
        _updateWindowCancellation.Dispose();

        _status = ServiceStatus.Stopped;
    }

    /// <summary>
    /// The source is cancelled only when running, and the status becomes Paused from any state.
    /// </summary>
    public void Pause()
    {
        if (_status == ServiceStatus.Running)
        {
            _updateWindowCancellation.TryCancel();
        }
        _status = ServiceStatus.Paused;
    }

    /// <summary>
    /// Restores the Running status only from Paused. The loop is not restarted.
    /// </summary>
    public void Resume()
    {
        if (_status != ServiceStatus.Paused)
        {
            return;
        }
        Start();
    }

    public void Restart()
    {
        Start();
    }

    public ServiceStatus Status => _status;

    /// <summary>
    /// Disposes both sources. Repeated calls do nothing.
    /// </summary>
    public void Dispose()
    {
        if (_disposed)
        {
            return;
        }

        _updateWindowCancellation?.Dispose();
        _updateCommandBlockCancellation?.Dispose();

        _disposed = true;
    }

    /// <summary>
    /// Colours the shape only when the debug settings enable background highlighting, using the
    /// colour stored in those settings.
    /// </summary>
    public void SetShapeBackgroundAsModified(ShapeValue shape)
    {
        if (!_debugSettings.IsChangeBackgroundValue)
        {
            return;
        }
        shape.SetBackgroundColor((System.Drawing.Color)_debugSettings.ColorBackgroundValue.Value);
    }

    public void SetShapeBackgroundAsUnmodified(ShapeValue shape)
    {
        if (!_debugSettings.IsChangeBackgroundValue)
        {
            return;
        }

        // Reverts to the default background colour, under the same settings switch.
        shape.SetBackgroundColor(NativeMethods.backgroundColorDefault);
    }

    /// <summary>
    /// Rebuilds at once after a value is added. If the write cannot fit into the block, the value
    /// is rolled back and the user is notified. Cancellation is ignored. Any other failure is
    /// rethrown wrapped in OnlineDebuggingException.
    /// </summary>
    private async void OnDebugValueWasAddedToRepository(DebugValueWasAddedToRepositoryEvent @event, IOnlineDebuggingSchemeView debuggingSchemeView)
    {
        try
        {
            await UpdateCurrentCommandBlock(debuggingSchemeView, 0).WithAggregatedExceptions();
        }
        catch (AggregateException e)
        {
            Exception exception = e.Flatten().GetBaseException();

            if (exception is OperationCanceledException)
            {
                return;
            }

            if (exception is WritingCommandWasNotAddedToBlockException ex)
            {
                // The rollback removes the value, restores the pin's default style, then shows the
                // error, so the repository and the drawing agree again.
                _debugValueRepository.RemoveValue(@event.PinShape);
                _setPinShapeStyleService.SwitchToDefaultState(@event.PinShape);
                debuggingSchemeView.ShowNotification(Brand.Current.AppTitle, ex.Message, JalmenexSystemImages.Exclamation);
                return;
            }

            throw new OnlineDebuggingException(exception.Message, exception);
        }
    }

    /// <summary>
    /// Only the write-not-added error is shown. Cancellation and any other failure end the handler
    /// silently.
    /// </summary>
    private async void OnFixDebugValueWasRemovedFromRepository(IOnlineDebuggingSchemeView debuggingSchemeView)
    {
        try
        {
            await UpdateCurrentCommandBlock(debuggingSchemeView, 0).WithAggregatedExceptions();
        }
        catch (AggregateException e)
        {
            Exception exception = e.Flatten().GetBaseException();

            if (exception is OperationCanceledException)
            {
                return;
            }

            if (exception is not WritingCommandWasNotAddedToBlockException ex)
            {
                return;
            }

            debuggingSchemeView.ShowNotification(Brand.Current.AppTitle, ex.Message, JalmenexSystemImages.Exclamation);
        }
    }

    /// <summary>
    /// Updates array reading commands without recompiling. Every AggregateException is swallowed,
    /// because both branches of the catch end the handler.
    /// </summary>
    private async void OnArrayElementsReadCommandsCreated(ArrayElementsReadCommandsCreatedEvent @event)
    {
        try
        {
            ProgramStackArrayReadingCommand[] newReadingCommands = @event.ArrayElementsCommands
                .OfType<ProgramStackArrayReadingCommand>()
                .ToArray();
            // The target is the first read command's pin if it is an array pin. Otherwise, for
            // example when no read commands were created, it is the event's array pin. With a
            // target, its reading commands are replaced; without one, all the event's commands are
            // appended.
            IOnlineDebugArrayPinShape? targetArrayPin = newReadingCommands.FirstOrDefault()?.PinShape as IOnlineDebugArrayPinShape
                ?? @event.ArrayPinShape;

            if (targetArrayPin is not null)
            {
                _allowedOnlineDebugMode.ReplaceArrayReadingCommands(targetArrayPin, newReadingCommands);
            }
            else
            {
                _allowedOnlineDebugMode.AddUserProgramCommands(@event.ArrayElementsCommands);
            }

            await UpdateCurrentCommandBlockWithoutRecompiling(0).WithAggregatedExceptions();
        }
        catch (AggregateException e)
        {
            Exception exception = e.Flatten().GetBaseException();
            if (exception is OperationCanceledException)
            {
                return;
            }
        }
    }

    /// <summary>
    /// The write commands are stored first, so the full rebuild picks them up through
    /// ApplyPendingArrayWriteCommands.
    /// </summary>
    private async void OnArrayElementsWriteCommandsCreated(ArrayElementsWriteCommandsCreatedEvent @event, IOnlineDebuggingSchemeView debuggingSchemeView)
    {
        try
        {
            _arrayElementsWriteCommandsRepository.Update(
                @event.ArrayPinShape,
                @event.ArrayElementsFixWriteCommands,
                @event.ArrayElementsSingleWriteCommands);

            await UpdateCurrentCommandBlock(debuggingSchemeView, 0).WithAggregatedExceptions();
        }
        catch (AggregateException e)
        {
            Exception exception = e.Flatten().GetBaseException();
            if (exception is OperationCanceledException)
            {
                return;
            }

            if (exception is not WritingCommandWasNotAddedToBlockException ex)
            {
                return;
            }

            _debugValueRepository.RemoveValue(@event.ArrayPinShape);
            // Empty lists replace both kinds of stored write for this pin, so the next rebuild
            // does not add the rejected writes again.
            _arrayElementsWriteCommandsRepository.Update(@event.ArrayPinShape, [], []);
            if (@event.ArrayPinShape is ShapeValue shapeValue)
            {
                _setPinShapeStyleService.SwitchToDefaultState(shapeValue);
            }
            debuggingSchemeView.ShowNotification(Brand.Current.AppTitle, ex.Message, JalmenexSystemImages.Exclamation);
        }
    }

    /// <summary>
    /// Same error handling as the handler for a removed fixed value: only the write-not-added error
    /// reaches the user.
    /// </summary>
    private async void OnCommandBlockRebuildRequested(IOnlineDebuggingSchemeView debuggingSchemeView)
    {
        try
        {
            await UpdateCurrentCommandBlock(debuggingSchemeView, 0).WithAggregatedExceptions();
        }
        catch (AggregateException e)
        {
            Exception exception = e.Flatten().GetBaseException();

            if (exception is OperationCanceledException)
            {
                return;
            }

            if (exception is not WritingCommandWasNotAddedToBlockException ex)
            {
                return;
            }

            debuggingSchemeView.ShowNotification(Brand.Current.AppTitle, ex.Message, JalmenexSystemImages.Exclamation);
        }
    }

    /// <summary>
    /// True when any held user program command reads from the stack.
    /// </summary>
    private bool HasReadingCommands()
    {
        return _allowedOnlineDebugMode.GetAllUserProgramCommands().Any(command => command is IUserProgramReadStackCommand);
    }

    /// <summary>
    /// Adds nothing when both lists are empty. Otherwise fix writes are added before single writes.
    /// </summary>
    private void ApplyPendingArrayWriteCommands()
    {
        IReadOnlyList<IUserProgramCommand> fixWriteCommands = _arrayElementsWriteCommandsRepository.GetFixWriteCommands();
        IReadOnlyList<IUserProgramCommand> singleWriteCommands = _arrayElementsWriteCommandsRepository.GetSingleWriteCommands();
        if (fixWriteCommands.Count == 0 && singleWriteCommands.Count == 0)
        {
            return;
        }

        _allowedOnlineDebugMode.AddUserProgramCommands(fixWriteCommands.Concat(singleWriteCommands));
    }

    /// <summary>
    /// Session loop. Each pass syncs the block with the device, refreshes the view and waits out
    /// the rest of a 200 ms interval begun before the sync.
    /// </summary>
    private async Task UpdateVisibleWindowWithDelayAsync(IOnlineDebuggingSchemeView drawingView, CancellationToken token)
    {
        using var timerInterval = new TimeInterval();
        try
        {
            while (!token.IsCancellationRequested)
            {
                try
                {
                    timerInterval.Begin(200);

                    await _allowedOnlineDebugMode.SynchronizeCurrentCommandBlockWithDevice(token).WithAggregatedExceptions();
                }
                catch (ObjectDisposedException)
                { }
                catch (AggregateException ex)
                {
                    // Handle throws a new AggregateException if any inner exception is not a
                    // cancellation, which leaves the loop through the outer catch. A purely
                    // cancelled sync skips the refresh and re-checks the token.
                    ex.Flatten().Handle(item => item is OperationCanceledException);
                    continue;
                }

                // Also reached after an ObjectDisposedException from the sync, which is ignored.
                drawingView.Refresh();
                await timerInterval.End(token).WithAggregatedExceptions();
            }
        }
        catch (AggregateException ex)
        {
            // The flattened base exception decides the outcome, as in the event handlers.
            HandleException(ex.Flatten().GetBaseException(), drawingView);
        }
        catch (Exception ex)
        {
            HandleException(ex, drawingView);
        }
    }

    /// <summary>
    /// Maps loop failures to domain events. Cancellation and disposal are ignored. Timeouts and I/O
    /// errors mean the device did not answer. Three debug command statuses raise their own events.
    /// Anything else is rethrown with its original stack trace preserved.
    /// </summary>
    private static void HandleException(Exception exception, IOnlineDebuggingSchemeView drawingView)
    {
        if (exception is OperationCanceledException or ObjectDisposedException)
        {
            return;
        }

        if (exception is TimeoutException or IOException)
        {
            DomainEvents.Raise(new DeviceNotAnsweredEvent(drawingView));
            return;
        }

        if (exception is not DebugCommandException commandException)
        {
            ExceptionDispatchInfo.Capture(exception).Throw();
            return;
        }

        // Each of these statuses raises one event and ends the loop quietly. Any other status is
        // rethrown.
        switch (commandException.CommandStatus)
        {
            case DebugCommandStatus.BackupRAMError:
                DomainEvents.Raise(new DeviceWasRestartedEvent(drawingView));
                break;
            case DebugCommandStatus.Blocked:
                DomainEvents.Raise(new ProgramWasDisabledEvent(drawingView));
                break;
            case DebugCommandStatus.NotReady:
                DomainEvents.Raise(new DeviceDataNotReadyEvent(drawingView));
                break;
            default:
                ExceptionDispatchInfo.Capture(exception).Throw();
                break;
        }
    }
}
