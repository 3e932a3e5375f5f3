/*
 * Runs one device's online debug session over a debugging transport. User program commands are
 * kept in a list guarded by a lock, and an outside service builds them into a command block that
 * is stored as the current block. Each synchronization cycle then writes that block to the device
 * when needed, asks the device to refresh its data and reads the data back in pieces. Written
 * blocks are numbered so replies can be matched to them, and a reply with the wrong number makes
 * the read start over until the mismatch counter gives up. Single writing commands are dropped
 * once a write is reported, and a separately stored block has its pin values reset at the end of a
 * cycle.
 */
namespace ProgramRelayFBD.DomainLayer.OnlineDebugging;

using DomainTemplates;
using Jalmenex.Compiling.OnlineDebugging;
using Jalmenex.OnlineDebugOpenHost;
using Jalmenex.OnlineDebugOpenHost.Commands;
using Jalmenex.OnlineDebugOpenHost.Events;
using ProgramRelayFBD.DomainLayer.OnlineDebugging.Events;
using ProgramRelayFBD.Properties;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using static Jalmenex.General.ExtensionMethods;

public sealed class AllowedOnlineDebugMode : ICollectProgramCommand
{
    /// <summary>
    /// CurrentNumber is the number of the last block written, and every read reply must carry it;
    /// it moves on only after a write succeeds.
    /// </summary>
    private readonly CommandBlockNumberGenerator _commandBlockNumberGenerator;
    private readonly WriteUserProgramCommandBlock _writeCommandBlock;
    private readonly UpdateDataCommand _updateDataCommand;
    private readonly ReadDataCommand _readDataCommand;
    private readonly IDebuggingTransport _transportProtocol;
    private readonly CalculateNotIncomingCommandsIntoBlock _calculateNotIncomingCommands;
    private readonly IAttemptTimeoutProvider _attemptTimeoutProvider;
    /// <summary>
    /// Counts block-number mismatches in a row; any successful read resets it, so only consecutive
    /// mismatches count toward failure.
    /// </summary>
    private readonly AttemptCounter _wrongCommandBlockNumber;
    /// <summary>
    /// Swapped with Interlocked so a new block can be set while a cycle is running; each cycle
    /// works on the value it read at its start.
    /// </summary>
    private CommandBlock _currentCommandBlock;
    /// <summary>
    /// A block whose pin values are reset at the end of the next non-empty cycle, after which the
    /// field goes back to Empty.
    /// </summary>
    private CommandBlock _commandBlockForReset;
    /// <summary>
    /// Every change to this list happens under _commandsLock, because commands are added and
    /// removed from other calls while a cycle removes sent single writing commands.
    /// </summary>
    private readonly List<IUserProgramCommand> _onlineDebuggingCommands;
    private readonly object _commandsLock = new object();

    public AllowedOnlineDebugMode(IDebuggingTransport transportProtocol, DeviceDebugInfo debugInfo, IAttemptTimeoutProvider attemptTimeoutProvider)
    {
        _transportProtocol = transportProtocol ?? throw new ArgumentNullException(nameof(transportProtocol));
        DeviceDebugInfo = debugInfo ?? throw new ArgumentNullException(nameof(debugInfo));
        _attemptTimeoutProvider = attemptTimeoutProvider ?? throw new ArgumentNullException(nameof(attemptTimeoutProvider));
        // Built from the device's command buffer size and passed to the build service on every
        // BuildCurrentCommandBlock call.
        _calculateNotIncomingCommands = new CalculateNotIncomingCommandsIntoBlock(debugInfo.CommandBufferSize);
        _commandBlockNumberGenerator = new CommandBlockNumberGenerator();
        // One parser instance is shared by the write, update and read commands.
        var commandResponceParser = new CommandResponceParser();
        _writeCommandBlock = new WriteUserProgramCommandBlock(transportProtocol, commandResponceParser, debugInfo);
        _updateDataCommand = new UpdateDataCommand(transportProtocol, commandResponceParser);
        _readDataCommand = new ReadDataCommand(transportProtocol, commandResponceParser);
        _wrongCommandBlockNumber = new AttemptCounter(5);
        // Empty blocks at start mean a cycle only sends the supporting exchange until a real block
        // is set.
        _currentCommandBlock = CommandBlock.Empty;
        _commandBlockForReset = CommandBlock.Empty;
        _onlineDebuggingCommands = new List<IUserProgramCommand>();
    }
    public DeviceDebugInfo DeviceDebugInfo { get; }

    public void StartProgram()
    {
        _transportProtocol.OpenConnection();
    }

    public void StopProgram()
    {
        _transportProtocol.CloseConnection();
    }

    /// <summary>
    /// The connection is opened only for this one command and is closed in finally, so it is closed
    /// even when the command fails or is cancelled.
    /// </summary>
    public async Task StartDebugMode(CancellationToken token)
    {
        try
        {
            _transportProtocol.OpenConnection();
            var startDebugModeCommand = new StartDebugModeCommand(_transportProtocol, new CommandResponceParser());
            await startDebugModeCommand.Execute(token).WithAggregatedExceptions();
        }
        finally
        {
            _transportProtocol.CloseConnection();
        }
    }

    /// <summary>
    /// Closes the connection first and then disposes the transport, but only when the transport
    /// implements IDisposable.
    /// </summary>
    public void ExitFromDebugMode()
    {
        _transportProtocol.CloseConnection();
        if (_transportProtocol is IDisposable disposable)
        {
            disposable.Dispose();
        }
    }

    /// <summary>
    /// One exchange cycle with the device. It either keeps the link alive or writes and reads the
    /// current block, applies the values it read, and then resets the pending reset block.
    /// </summary>
    public async Task SynchronizeCurrentCommandBlockWithDevice(CancellationToken token)
    {
        var commandBlock = _currentCommandBlock;
        Interlocked.Exchange(ref commandBlock, _currentCommandBlock);

        // With an empty block only the update command is sent and the method returns early, so any
        // pending reset block waits for a later cycle.
        if (commandBlock.IsEmpty())
        {
            await SendSupportingExchangeCommand(token).WithAggregatedExceptions();
            return;
        }

        List<IUserProgramCommand> sentSingleWritingCommands;
        lock (_commandsLock)
        {
            // Taken before the write, so commands added while the cycle runs are not in the
            // snapshot and are not removed by the handler.
            sentSingleWritingCommands = _onlineDebuggingCommands.FindAll(command => command is ISingleWritingCommand);
        }

        // The handler lives only for this cycle. Once the block is reported written, single
        // writing commands are dropped from the current block unless a newer block has replaced it,
        // and those present in the command list when the cycle began are dropped from the list, so
        // they are not sent again next cycle.
        using (DomainEvents.RegisterHandler<CommandBlockWasWrited>(@event =>
        {
            // CompareExchange replaces the block only if it is still the one this cycle started
            // with, so a block set meanwhile by SetCurrentCommandBlock is not overwritten.
            Interlocked.CompareExchange(ref _currentCommandBlock, commandBlock.RemoveAllSingleWritingCommands(), commandBlock);
            lock (_commandsLock)
            {
                _onlineDebuggingCommands.RemoveAll(command => sentSingleWritingCommands.Contains(command));
            }
        }))
        {
            // The handler is registered around this call, so a write report raised during the read
            // is caught before the handler is disposed.
            var rawData = await TryReadDataFromCommandBlock(commandBlock, token).WithAggregatedExceptions();
            // Checked after reading so that a cancelled cycle neither marks the block accepted nor
            // applies half-read data.
            token.ThrowIfCancellationRequested();

            commandBlock.GoToAcceptedState();
            // Raw data is applied to pin shapes only when the block has reading commands to
            // receive it.
            if (commandBlock.HasReadingCommands())
            {
                commandBlock.UpdatePinShapeValues(rawData);
            }
        }

        // Taking the block and clearing the field in one Exchange means each reset block is
        // processed once, even if a new one is set at the same moment.
        var resetCommandBlock = Interlocked.Exchange(ref _commandBlockForReset, CommandBlock.Empty);
        if (!resetCommandBlock.IsEmpty())
        {
            resetCommandBlock.ResetPinShapeValues();
        }
    }

    public void AddUserProgramCommands(IEnumerable<IUserProgramCommand> commands)
    {
        lock (_commandsLock)
        {
            // Duplicates are not filtered; the same command added twice stays in the list twice.
            _onlineDebuggingCommands.AddRange(commands);
        }
    }

    public void ReplaceArrayReadingCommands(IOnlineDebugArrayPinShape arrayPinShape,
        IEnumerable<ProgramStackArrayReadingCommand> commands)
    {
        if (arrayPinShape == null)
        {
            throw new ArgumentNullException(nameof(arrayPinShape));
        }

        if (commands == null)
        {
            throw new ArgumentNullException(nameof(commands));
        }

        // Removal and insertion share one lock, so a block build never sees the array's old
        // reading commands removed while the new ones are still missing.
        lock (_commandsLock)
        {
            // Only array reading commands on a pin shape with the same ShapeId are replaced;
            // writing commands and other shapes' commands stay.
            _onlineDebuggingCommands.RemoveAll(command =>
                command is ProgramStackArrayReadingCommand readingCommand &&
                readingCommand.PinShape is IOnlineDebugArrayPinShape commandPinShape &&
                commandPinShape.ShapeId == arrayPinShape.ShapeId);

            _onlineDebuggingCommands.AddRange(commands);
        }
    }

    public void ClearDebugCommands()
    {
        lock (_commandsLock)
        {
            _onlineDebuggingCommands.Clear();
        }
    }

    public CommandBlock BuildCurrentCommandBlock(IBuildCommandBlockService buildCommandBlockService)
    {
        lock (_commandsLock)
        {
            // The build runs inside the lock so the list cannot change while the service
            // enumerates it.
            return buildCommandBlockService.Build(_onlineDebuggingCommands, _calculateNotIncomingCommands);
        }
    }

    public CommandBlock GetCurrentCommandBlock()
    {
        return _currentCommandBlock;
    }

    public void SetCurrentCommandBlock(CommandBlock commandBlock)
    {
        // No check is made on the block; an empty block makes the next cycles send only the
        // supporting exchange.
        Interlocked.Exchange(ref _currentCommandBlock, commandBlock);
    }

    public void SetCommandBlockForReset(CommandBlock commandBlock)
    {
        Interlocked.Exchange(ref _commandBlockForReset, commandBlock);
    }

    private async Task<byte[]> TryReadDataFromCommandBlock(CommandBlock commandBlock, CancellationToken token)
    {
        // Retry loop: a block-number mismatch goes round again, which repeats the write check, the
        // update and the read. Any other failure is rethrown as it is, and cancellation ends the
        // loop with OperationCanceledException.
        while (!token.IsCancellationRequested)
        {
            try
            {
                var rawData = await ReadDataFromCommandBlock(commandBlock, _attemptTimeoutProvider, token).WithAggregatedExceptions();
                _wrongCommandBlockNumber.Reset();
                return rawData;
            }
            catch (AggregateException ex)
            {
                // The exception is flattened down to its innermost cause, so a
                // CommandBlockNumberException wrapped in several aggregate layers still matches.
                var baseInnerException = ex.Flatten().GetBaseInnerException();
                switch (baseInnerException)
                {
                    case CommandBlockNumberException:
                        {
                            var success = _wrongCommandBlockNumber.TryIncrement();
                            if (success)
                            {
                                continue;
                            }

                            // Once TryIncrement fails, the mismatch is reported as an
                            // OnlineDebuggingException that keeps the original as its inner
                            // exception.
                            throw new OnlineDebuggingException(Resources.OnlineDebug_SomethingWentWrong, baseInnerException);
                        }

                    default:
                        throw;
                }
            }
        }

        throw new OperationCanceledException();
    }

    private async Task<byte[]> ReadDataFromCommandBlock(CommandBlock commandBlock, IAttemptTimeoutProvider attemptTimeoutProvider, CancellationToken cancellationToken = default)
    {
        if (_writeCommandBlock.ShouldWriteCommandBlock(commandBlock))
        {
            // The block is sent with the next number, for example 5 when CurrentNumber is 4. The
            // generator is incremented only after Execute returns, so a failed write leaves
            // CurrentNumber at 4 and read replies are still checked against 4.
            await _writeCommandBlock.Execute(commandBlock, (byte)(_commandBlockNumberGenerator.CurrentNumber + 1), attemptTimeoutProvider, cancellationToken).WithAggregatedExceptions();
            _commandBlockNumberGenerator.Increment();
        }

        // The update command is sent before reading, both after a write and when no write was
        // needed.
        await _updateDataCommand.Execute(attemptTimeoutProvider, cancellationToken).WithAggregatedExceptions();

        var dataUnit = new WhollyDataUnitBuilder();
        while (!cancellationToken.IsCancellationRequested)
        {
            var (blockNumber, dataOffset, readDataBlock) = await _readDataCommand.Execute(attemptTimeoutProvider, cancellationToken).WithAggregatedExceptions();
            // A reply for any other block number throws, and TryReadDataFromCommandBlock catches
            // this to retry the whole read.
            if (blockNumber != _commandBlockNumberGenerator.CurrentNumber)
            {
                throw new CommandBlockNumberException();
            }

            // An empty piece ends reading with whatever pieces were already collected.
            if (readDataBlock.Length == 0)
            {
                break;
            }

            dataUnit.AddBlock(dataOffset, readDataBlock);
            // A piece at offset 0 is added first and then ends the loop, so it is always the last
            // piece collected.
            if (dataOffset == 0)
            {
                break;
            }
        }

        return dataUnit.GetResult();
    }

    private Task SendSupportingExchangeCommand(CancellationToken token)
    {
        // Used as the keep-alive exchange when there is no block, with no write and no read.
        return _updateDataCommand.Execute(_attemptTimeoutProvider, token);
    }

    /// <inheritdoc/>
    public void RemoveAllReadingCommands()
    {
        lock (_commandsLock)
        {
            // Both single-value and array stack reading commands are removed; writing commands
            // stay in the list.
            _onlineDebuggingCommands.RemoveAll(command =>
                command is ProgramStackReadingCommand || command is ProgramStackArrayReadingCommand);
        }
    }

    /// <inheritdoc/>
    public IReadOnlyList<IUserProgramCommand> GetAllUserProgramCommands()
    {
        // The wrapper is over the same list, so later additions and removals show through it.
        return _onlineDebuggingCommands.AsReadOnly();
    }
}
