/*
 * Converts legacy library component files into new files and loads them into the local library,
 * reporting progress and one log line per file. The command captures macro and device file paths
 * as arrays. Handle walks all macros first, then all device templates. For each file it runs the
 * JSON converter, loads the output through the presenter and yields a result only when both steps
 * succeed. Failures are logged and skipped so the remaining files still run, while a cancellation
 * request ends the enumeration. Progress is hidden once both lists are done.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization;
using ProgramRelayFBD.ApplicationLayer.OnlineResources;
using System.IO;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.OnlineResources
{
    public class ReformatBinaryFormatComponentsCommand
    {
        #region Properties
        public string[] MacroComponentFiles { get; }
        public string[] DeviceComponentFiles { get; }
        #endregion

        #region ctor
        /// <summary>
        /// Materializes both sequences once, so Handle can read their Length for the progress total
        /// and enumerate them without re-running a deferred query.
        /// </summary>
        public ReformatBinaryFormatComponentsCommand(IEnumerable<string> macroComponentFiles,
            IEnumerable<string> deviceComponentFiles)
        {
            MacroComponentFiles = macroComponentFiles.ToArray();
            DeviceComponentFiles = deviceComponentFiles.ToArray();
        }
        #endregion
    }

    public sealed class ReformatBinaryFormatComponentsProcessor : ICommandAsyncEnumeratorProcessor<ReformatBinaryFormatComponentsCommand, 
        ReformatBinaryFormatComponentsResult>
    {
        #region Fields
        private readonly IRunProjectJsonConverter _runProjectJsonConverter;
        private readonly IComponentLocalLibraryPresenter _presenter;
        private readonly IIndexFileNameIfNeededService _indexFileNameIfNeeded;
        #endregion

        #region ctor
        public ReformatBinaryFormatComponentsProcessor(IRunProjectJsonConverter runProjectJsonConverter, 
            IComponentLocalLibraryPresenter presenter, IIndexFileNameIfNeededService indexFileNameIfNeeded)
        {
            _runProjectJsonConverter = runProjectJsonConverter;
            _presenter = presenter;
            _indexFileNameIfNeeded = indexFileNameIfNeeded;
        }
        #endregion

        #region Methods
        /// <summary>
        /// As an async iterator, nothing runs until the caller enumerates. The
        /// EnumeratorCancellation attribute lets a token supplied through WithCancellation reach
        /// both conversion methods.
        /// </summary>
        public async IAsyncEnumerable<ReformatBinaryFormatComponentsResult> Handle(ReformatBinaryFormatComponentsCommand command, [EnumeratorCancellation] CancellationToken token = default)
        {
            // When both arrays are empty neither loop runs, so the division by a zero total is
            // never evaluated.
            var totalCountFiles = command.DeviceComponentFiles.Length + command.MacroComponentFiles.Length;
            int countFiles = 0;
            foreach (var oldMacroFile in command.MacroComponentFiles)
            {
                // The percentage is rounded to nearest and set before the file is converted. With
                // 3 files the steps are 33.83 to 33, 67.17 to 67 and 100.5 to 100.
                _presenter.SetProgressValue((int)(++countFiles * 100d / totalCountFiles + 0.5), 
                    Resources.ReformatLibraryComponents);
                if (await LoadOldMacroComponent(oldMacroFile, token))
                {
                    yield return new ReformatBinaryFormatComponentsResult(oldMacroFile);
                }
            }

            foreach (var deviceTemplateFile in command.DeviceComponentFiles)
            {
                _presenter.SetProgressValue((int)(++countFiles * 100d / totalCountFiles + 0.5),
                    Resources.ReformatLibraryComponents);
                if (await LoadOldDeviceTemplateComponent(deviceTemplateFile, token))
                {
                    yield return new ReformatBinaryFormatComponentsResult(deviceTemplateFile);
                }
            }

            // Reached only after both loops complete, that is, when the caller enumerates to the
            // end without a cancellation exception.
            _presenter.HideProgress();
        }

        private async Task<bool> LoadOldMacroComponent(string oldMacroFile, CancellationToken token)
        {
            // Placed outside the try so OperationCanceledException reaches the caller instead of
            // being logged as a conversion error.
            token.ThrowIfCancellationRequested();
            // Keeps the old name with a .tple extension and passes it through the index service.
            // The returned path is the one written and loaded, and its directory is the one named
            // in the access-denied message.
            var destinationFile = _indexFileNameIfNeeded.Index(Path.ChangeExtension(oldMacroFile, ".tple"));
            try
            {
                await _runProjectJsonConverter.Run(oldMacroFile, destinationFile, null);
                await _presenter.LoadMacroComponent(destinationFile);
                _presenter.AddSuccess(string.Format(Resources.ComponentConverted, oldMacroFile));
                return true;
            }
            catch (UnauthorizedAccessException)
            {
                _presenter.AddErrorToLog(string.Format(Resources.UnAutorizedDirectory, Path.GetDirectoryName(destinationFile)));
            }
            catch (Exception)
            {
                _presenter.AddErrorToLog(string.Format(Resources.ComponentConvertionError, oldMacroFile));
            }

            // Reached only after a logged failure, so Handle yields no result for this file.
            return false;
        }

        private async Task<bool> LoadOldDeviceTemplateComponent(string oldComponent, CancellationToken token)
        {
            token.ThrowIfCancellationRequested();
            // Same flow as LoadOldMacroComponent, but with a .dvtpe destination extension and the
            // device-template loader.
            var destinationFile = _indexFileNameIfNeeded.Index(Path.ChangeExtension(oldComponent, ".dvtpe"));
            try
            {
                await _runProjectJsonConverter.Run(oldComponent, destinationFile, null);
                await _presenter.LoadDeviceTemplateComponent(destinationFile);
                _presenter.AddSuccess(string.Format(Resources.ComponentConverted, oldComponent));
                return true;
            }
            catch (UnauthorizedAccessException)
            {
                _presenter.AddErrorToLog(string.Format(Resources.UnAutorizedDirectory, Path.GetDirectoryName(destinationFile)));
            }
            catch (Exception)
            {
                _presenter.AddErrorToLog(string.Format(Resources.ComponentConvertionError, oldComponent));
            }

            return false;
        }
        #endregion
    }

    /// <summary>
    /// Carries the original path of a component file that was converted and loaded without error.
    /// </summary>
    public class ReformatBinaryFormatComponentsResult
    {
        #region Properties
        public string OldComponentFileName { get; }
        #endregion

        #region ctor
        public ReformatBinaryFormatComponentsResult(string oldComponentFileName)
        {
            OldComponentFileName = oldComponentFileName;
        }
        #endregion
    }
}
