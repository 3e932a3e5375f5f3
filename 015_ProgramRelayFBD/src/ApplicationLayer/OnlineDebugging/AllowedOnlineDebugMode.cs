/*
 * Runs online debugging against a device when debugging is allowed. Element commands pass through
 * a buffer-size filter and are grouped into command blocks. SetCommandBlock swaps in the block to
 * watch and keeps the old block's leftover elements for a later reset.
 * SynchronizeCurrentCommandBlockWithDevice then writes the block when needed and reads its data
 * back in parts, checking the block number. It feeds the data into element shapes, retrying on
 * block-number mismatches through a shared AttemptCounter. Call StartProgram before synchronizing,
 * StopProgram to close the link and ExitFromDebugMode to dispose the transport.
 */
using Jalmenex.Compiling;
using Jalmenex.Compiling.OnlineDebugging;
using Jalmenex.General;
using Jalmenex.OnlineDebugOpenHost;
using Jalmenex.OnlineDebugOpenHost.Commands;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.OnlineDebugging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace ProgramRelayFBD.ApplicationLayer.OnlineDebugging
{
    public sealed class AllowedOnlineDebugMode : IDebugCommandFactory
    {
        private readonly CommandBlockNumberGenerator _commandBlockNumberGenerator;
        private readonly WriteUserProgramCommandBlock _writeCommandBlock;
        private readonly UpdateDataCommand _updateDataCommand;
        private readonly ReadDataCommand _readDataCommand;
        private readonly IDebuggingTransport _transportProtocol;
        private readonly IVisibleElementSpecification _visibleElementSpecification;
        private readonly CanAddCommandToBlockSpecification _addCommandToBlockSpecification;
        private readonly IAttemptTimeoutProvider _attemptTimeoutProvider;

        /// <summary>
        /// Counts consecutive block-number mismatches; with a limit of 5 it allows four retries and
        /// fails on the fifth mismatch. Only a successful read resets it.
        /// </summary>
        private readonly AttemptCounter _wrongCommandBlockNumber;

        /// <summary>
        /// Block currently watched, read and updated on each synchronization; replaced atomically
        /// by SetCommandBlock.
        /// </summary>
        private CommandBlock _currentCommandBlock;
        /// <summary>
        /// Elements dropped from the watched block whose shown values still need resetting; taken
        /// and cleared by the next synchronization.
        /// </summary>
        private CommandBlock _commandBlockForReset;

        public AllowedOnlineDebugMode(
            IDebuggingTransport transportProtocol,
            DeviceDebugInfo debugInfo,
            IVisibleElementSpecification visibleElementSpecification,
            IAttemptTimeoutProvider attemptTimeoutProvider)
        {
            _transportProtocol = transportProtocol ?? throw new ArgumentNullException(nameof(transportProtocol));
            _visibleElementSpecification = visibleElementSpecification ?? throw new ArgumentNullException(nameof(visibleElementSpecification));
            _attemptTimeoutProvider = attemptTimeoutProvider ?? throw new ArgumentNullException(nameof(attemptTimeoutProvider));

            // The command buffer size from the device info bounds which commands the filter lets
            // into a block.
            _addCommandToBlockSpecification = new CanAddCommandToBlockSpecification(debugInfo.CommandBufferSize);
            _commandBlockNumberGenerator = new CommandBlockNumberGenerator();

            var commandResponcePacketParser = new CommandResponceParser();
            _writeCommandBlock = new WriteUserProgramCommandBlock(transportProtocol, commandResponcePacketParser, debugInfo);
            _updateDataCommand = new UpdateDataCommand(transportProtocol, commandResponcePacketParser);
            _readDataCommand = new ReadDataCommand(transportProtocol, commandResponcePacketParser);

            // Limit of 5 means TryIncrement succeeds for counts 1 to 4, so one read can be tried
            // five times in all.
            _wrongCommandBlockNumber = new AttemptCounter(5);
            _currentCommandBlock = DomainLayer.OnlineDebugging.CommandBlock.Empty;
            _commandBlockForReset = DomainLayer.OnlineDebugging.CommandBlock.Empty;
        }

        public void StartProgram()
        {
            _transportProtocol.OpenConnection();
        }

        public void StopProgram()
        {
            _transportProtocol.CloseConnection();
        }

        public void ResetSpecifications()
        {
            _visibleElementSpecification.Reset();
            _addCommandToBlockSpecification.Reset();
        }

        /// <summary>
        /// The transport is disposed only if it implements IDisposable; otherwise nothing happens.
        /// </summary>
        public void ExitFromDebugMode()
        {
            (_transportProtocol as IDisposable)?.Dispose();
        }

        public IEnumerable<IUserProgramCommand> CreateProgramCommandFromElementInputs(
            IBuildingElement element,
            ProgramCode program,
            ISynchronizationContext syncContext)
        {
            // Where is lazy, so the filter is consulted when the caller enumerates the result, not
            // when this method returns.
            return element
                .CreateInputOnlineDebuggingCommand(program, _visibleElementSpecification, syncContext)
                .Where(item => _addCommandToBlockSpecification.IsSatisfied(item));
        }

        public IEnumerable<IUserProgramCommand> CreateProgramCommandFromElementOutputs(
            IBuildingElement element,
            ProgramCode program,
            ISynchronizationContext syncContext)
        {
            return element
                .CreateOutputOnlineDebuggingCommand(program, _visibleElementSpecification, syncContext)
                .Where(item => _addCommandToBlockSpecification.IsSatisfied(item));
        }

        public void SetCommandBlock(CommandBlock commandBlock)
        {
            var oldCommandBlock = Interlocked.Exchange(ref _currentCommandBlock, commandBlock);
            // Elements in the old block but not in the new one are kept so their values get reset;
            // a reset block not yet consumed is overwritten here.
            Interlocked.Exchange(ref _commandBlockForReset, oldCommandBlock.SubtractByElementValueShape(commandBlock));
        }

        /// <summary>
        /// Pure query: computes the difference against the watched block without changing any
        /// state.
        /// </summary>
        public CommandBlock SubtractCommandBlockByElementValueShape(CommandBlock commandBlock)
        {
            return _currentCommandBlock.SubtractByElementValueShape(commandBlock);
        }

        public async Task SynchronizeCurrentCommandBlockWithDevice(CancellationToken token)
        {
            // Works on a snapshot so a concurrent SetCommandBlock cannot change which block is
            // read and updated in this pass.
            var currentCommandBlock = _currentCommandBlock;
            Interlocked.Exchange(ref currentCommandBlock, _currentCommandBlock);

            if (currentCommandBlock.IsEmpty())
            {
                // With nothing to watch, only the update-data command is sent and nothing is read.
                await SendSupportingExchangeCommand(token).WithAggregatedExceptions();
            }
            else
            {
                var data = await TryReadDataFromCommandBlock(currentCommandBlock, token).WithAggregatedExceptions();
                // Reading stops early on cancellation and returns partial data; throwing here
                // keeps that partial data from reaching the shapes.
                token.ThrowIfCancellationRequested();
                currentCommandBlock.UpdateElementShapeValues(data);
            }

            // Takes and clears the pending reset block in one step, so each leftover block is
            // reset at most once.
            var commandBlockForReset = Interlocked.Exchange(ref _commandBlockForReset, DomainLayer.OnlineDebugging.CommandBlock.Empty);
            if (!commandBlockForReset.IsEmpty())
            {
                commandBlockForReset.ResetElementShapeValues();
            }
        }

        private async Task<byte[]> TryReadDataFromCommandBlock(IUserProgramCommandBlock commandBlock, CancellationToken token)
        {
            while (true)
            {
                try
                {
                    var result = await ReadDataFromCommandBlock(commandBlock, _attemptTimeoutProvider, token).WithAggregatedExceptions();
                    _wrongCommandBlockNumber.Reset();
                    return result;
                }
                catch (AggregateException exception)
                {
                    var exceptionInner = exception.Flatten().GetBaseInnerException();

                    if (exceptionInner is CommandBlockNumberException)
                    {
                        // A mismatch means the device answered for another block; retrying goes
                        // through ReadDataFromCommandBlock again, which may rewrite the block.
                        if (_wrongCommandBlockNumber.TryIncrement())
                            continue;
                        else
                            throw new OnlineDebuggingException(Properties.Resources.OnlineDebug_SomethingWentWrong, exceptionInner);
                    }
                    else
                    {
                        // Any other failure is rethrown unchanged, without retry.
                        throw;
                    }
                }
            }
        }

        private async Task<byte[]> ReadDataFromCommandBlock(
            IUserProgramCommandBlock commandBlock,
            IAttemptTimeoutProvider attemptTimeoutProvider,
            CancellationToken cancellationToken = default)
        {
            var packetBuilder = new WhollyDataUnit();

            if (_writeCommandBlock.ShouldWriteCommandBlock(commandBlock))
            {
                // The block is written under the next number, and the generator advances only
                // after the write succeeds. This way CurrentNumber matches what the device holds
                // even if the write throws.
                await _writeCommandBlock.Execute(
                    commandBlock,
                    (byte)(_commandBlockNumberGenerator.CurrentNumber + 1),
                    attemptTimeoutProvider,
                    cancellationToken).WithAggregatedExceptions();

                _commandBlockNumberGenerator.Increment();
            }

            // Update-data is sent before reading so the following reads return fresh data.
            await _updateDataCommand.Execute(attemptTimeoutProvider, cancellationToken).WithAggregatedExceptions();

            while (!cancellationToken.IsCancellationRequested)
            {
                var (blockNumber, blockOffset, data) = await _readDataCommand.Execute(attemptTimeoutProvider, cancellationToken).WithAggregatedExceptions();

                // Every part must carry the current block number; a mismatch is retried by
                // TryReadDataFromCommandBlock.
                if (blockNumber != _commandBlockNumberGenerator.CurrentNumber)
                    throw new CommandBlockNumberException();

                // An empty part ends the read with whatever has been gathered.
                if (data.Length == 0)
                    break;

                packetBuilder.AddBlock(blockOffset, data);

                // A part at offset 0 is treated as the last one, so the loop ends after adding it.
                if (blockOffset == 0)
                    break;
            }

            return packetBuilder.ToArray();
        }

        private Task SendSupportingExchangeCommand(CancellationToken token)
        {
            return _updateDataCommand.Execute(_attemptTimeoutProvider, token);
        }
    }
}
