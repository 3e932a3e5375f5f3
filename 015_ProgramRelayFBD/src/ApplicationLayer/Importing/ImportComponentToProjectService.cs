/*
 * Imports functions and function blocks into the project from a named file, a stream or clipboard
 * data. Each entry point passes a delegate to the private Import helper. The helper registers
 * domain-event handlers that collect the identifiers of added functions and function blocks and
 * flag the user program for update. It then runs the delegate, sends the new components to the ST
 * context as one AddUnitsCommand, and refreshes the matching library tabs. The file and stream
 * variants map the collected identifiers to modification labels for the caller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Jalmenex.ExternalInterfaces.DomainEvents;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.ApplicationLayer.ST;
using ProgramRelayFBD.DomainLayer.ST;
using ProgramRelayFBD.DomainLayer.ST.Events;
using STContext.Messages;
using STContext.Messages.Commands;
using DomainEvents = DomainTemplates.DomainEvents;

namespace ProgramRelayFBD.ApplicationLayer.Importing
{
    public class ImportComponentToProjectService : IImportComponentToProject
    {
        private readonly IReadFromFileService _readFromFile;
        private readonly IUpdateUserProgramService _updateUserProgramService;
        /// <summary>
        /// Receives AddUnitsCommand for every Import call that added at least one function or
        /// function block.
        /// </summary>
        private readonly CommandProcessor.ICommandProcessor _stContextProcessor;
        private readonly IFunctionRepository _functionRepository;
        private readonly IFunctionBlockRepository _functionBlockRepository;
        private readonly ILibraryPresenter _libraryPresenter;
        private readonly IImportComponentFromFileProcessor _importFromFileProcessor;
        private readonly IImportComponentFromClipboardProcessor _importFromClipboardProcessor;

        public ImportComponentToProjectService(
            IImportComponentFromFileProcessor importFromFileProcessor,
            IImportComponentFromClipboardProcessor importFromClipboardProcessor,
            IReadFromFileService readFromFile,
            IUpdateUserProgramService updateUserProgramService,
            CommandProcessor.ICommandProcessor stContextProcessor,
            IFunctionRepository functionRepository,
            IFunctionBlockRepository functionBlockRepository,
            ILibraryPresenter libraryPresenter)
        {
            _importFromFileProcessor = importFromFileProcessor;
            _readFromFile = readFromFile;
            // Only this dependency is checked for null here; the others are stored as given.
            _updateUserProgramService = updateUserProgramService ?? throw new ArgumentNullException(nameof(updateUserProgramService));
            _stContextProcessor = stContextProcessor;
            _functionRepository = functionRepository;
            _functionBlockRepository = functionBlockRepository;
            _libraryPresenter = libraryPresenter;
            _importFromClipboardProcessor = importFromClipboardProcessor;
        }

        /// <summary>
        /// Runs the import only for its side effects; the collected identifiers are discarded.
        /// </summary>
        public Task ImportFromFile(string fileName)
        {
            return Import(() =>
            {
                return ImportFromFileByName(fileName);
            });
        }

        public async Task<ImportComponentResponce> ImportFromFile(ImportFromFileRequest request)
        {
            var (functionModifs, functionBlockModifs) = await Import(() =>
            {
                return ImportFromFileByName(request.FileName);
            });

            // Each identifier is reloaded to read its label, and Union keeps distinct labels only,
            // so two components sharing a label yield one entry.
            return new ImportComponentResponce(
                functionModifs.Select(fid =>
                {
                    return _functionRepository.LoadByUniqueId(fid).ModificationLabel;
                }).Union(functionBlockModifs.Select(fid =>
                {
                    return _functionBlockRepository.LoadByUniqueId(fid).ModificationLabel;
                })));
        }

        public async Task<ImportComponentResponce> ImportFromStream(ImportFromStreamRequest request)
        {
            var (functionModifs, functionBlockModifs) = await Import(() =>
            {
                return ImportFromStream(request.ComponentStream, request.FileExtension);
            });

            return new ImportComponentResponce(
                functionModifs.Select(fid =>
                {
                    return _functionRepository.LoadByUniqueId(fid).ModificationLabel;
                }).Union(functionBlockModifs.Select(fid =>
                {
                    return _functionBlockRepository.LoadByUniqueId(fid).ModificationLabel;
                })));
        }

        /// <summary>
        /// Macros, then each function, then each function block are imported in separate Import
        /// calls. Each call sends its own AddUnitsCommand and tab refresh. A null FunctionsData or
        /// FunctionBlockData collection makes its foreach throw after the earlier steps have run.
        /// </summary>
        public async Task ImportFromClipboard(ImportFromClipboardRequest request)
        {
            await Import(() =>
            {
                return _importFromClipboardProcessor.Import(new ImportFromClipboardCommand(request.Macros));
            });

            foreach (ImportingStComponentData functionData in request.FunctionsData)
            {
                await Import(() =>
                {
                    return _importFromClipboardProcessor.Import(
                        new ImportFromClipboardCommand(functionsData: functionData));
                });
            }

            foreach (ImportingStComponentData fbData in request.FunctionBlockData)
            {
                await Import(() =>
                {
                    return _importFromClipboardProcessor.Import(
                        new ImportFromClipboardCommand(functionBlockData: fbData));
                });
            }
        }

        /// <summary>
        /// Passes the extension through unchanged; the processor gets it exactly as the request
        /// holds it.
        /// </summary>
        private Task ImportFromStream(Stream stream, string fileExtension)
            => _importFromFileProcessor.Import(new ImportFromFileCommand(stream, fileExtension));

        /// <summary>
        /// The import is awaited inside the ReadAsync callback, so it runs while the stream passed
        /// to that callback is available. For "lib.fst" the extension is ".fst". Path.GetExtension
        /// returns null only for a null path, which becomes InvalidOperationException, and it
        /// returns an empty string when there is no extension.
        /// </summary>
        private Task ImportFromFileByName(string fileName)
            => _readFromFile.ReadAsync(fileName, async stream =>
            {
                await _importFromFileProcessor.Import(new ImportFromFileCommand(stream,
                    Path.GetExtension(fileName) ?? throw new InvalidOperationException()));
            });

        /// <summary>
        /// Subscribes before running the import, so events raised while the import runs are
        /// captured. The combined registration is disposed when the method returns. Returns the
        /// identifiers in the order their events arrived.
        /// </summary>
        private async Task<(IReadOnlyList<Guid> FunctionIdentifiers, IReadOnlyList<Guid> FunctionBlockIdentifiers)> Import(
            Func<Task> import)
        {
            var functionIds = new List<Guid>();
            var functionBlockIds = new List<Guid>();

            // Union merges the three registrations into one disposable, so the single using
            // releases all of them.
            using var _ = DomainEvents.RegisterAsyncHandler<FunctionAdded>(ev =>
            {
                functionIds.Add(ev.FunctionUniqueId);
                return Task.CompletedTask;
            }).Union(
                DomainEvents.RegisterAsyncHandler<FunctionBlockAdded>(ev =>
                {
                    functionBlockIds.Add(ev.FunctionBlockUniqueId);
                    return Task.CompletedTask;
                })).Union(
                DomainEvents.RegisterHandler<ProjectModifiedEvent>(ev =>
                {
                    // Any project modification during the import marks the user program as needing
                    // an update; the update itself is not performed here.
                    _updateUserProgramService.SetNeedUpdateProgram();
                }));

            await import();

            // An identifier whose function cannot be loaded aborts with InvalidOperationException
            // before anything is sent to the ST context.
            var newFunctions = functionIds
                .Select(fid => _functionRepository.LoadByUniqueId(fid)
                    ?? throw new InvalidOperationException())
                .Select(function => function.ToUserSourceDocument())
                .ToArray();

            var newFunctionBlocks = functionBlockIds
                .Select(fbid => _functionBlockRepository.LoadByUniqueId(fbid)
                    ?? throw new InvalidOperationException())
                .Select(functionBlock => functionBlock.ToUserSourceDocument())
                .ToArray();

            // With nothing added, no command is sent; a command that fails is rethrown as an
            // exception.
            if (newFunctions.Any() || newFunctionBlocks.Any())
            {
                _stContextProcessor.Handle(
                    new AddUnitsCommand(newFunctions, newFunctionBlocks)
                ).ThrowIfCommandExecutedWithException();
            }

            // A tab is refreshed only when at least one item of its kind was added; a function
            // block import can also add functions.
            if (newFunctions.Any())
            {
                _libraryPresenter.UpdateStFunctionsTab();
            }
            if (newFunctionBlocks.Any())
            {
                _libraryPresenter.UpdateStFunctionBlocksTab();
            }

            return (functionIds, functionBlockIds);
        }
    }

    /// <summary>
    /// Carries the minimum application version that ImportFromFileService shows to the user.
    /// </summary>
    internal sealed class ImportDataVersionException : Exception
    {
        public string MinRequiredVersion { get; }

        public ImportDataVersionException(string minRequiredVersion)
        {
            MinRequiredVersion = minRequiredVersion;
        }
    }
}
