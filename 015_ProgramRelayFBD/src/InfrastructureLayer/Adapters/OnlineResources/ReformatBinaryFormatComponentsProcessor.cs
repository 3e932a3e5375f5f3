/*
 * Converts old-format macro and device template component files into new files, loads each new
 * file into the local library through the presenter, and streams back the names of the old files
 * that converted. Handle processes all macro files first and then the device files, with one
 * counter driving the progress bar across both. Each file goes through a loader that picks the new
 * extension, runs the JSON converter, loads the result and logs success or failure. Conversion
 * failures are logged and reported as false, so one bad file does not stop the rest.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.OnlineResources;
using ProgramRelayFBD.Properties;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.OnlineResources
{
	public sealed class ReformatBinaryFormatComponentsProcessor :
		ICommandAsyncEnumeratorProcessor<ReformatBinaryFormatComponentsCommand, ReformatBinaryFormatComponentsResult>
	{
		#region Fields

		private readonly IRunProjectJsonConverter _runProjectJsonConverter;
		private readonly IComponentLocalLibraryPresenter _presenter;
		private readonly IIndexFileNameIfNeededService _indexFileNameIfNeeded;

		#endregion

		#region Construction and destruction

		public ReformatBinaryFormatComponentsProcessor(
			IRunProjectJsonConverter runProjectJsonConverter,
			IComponentLocalLibraryPresenter presenter,
			IIndexFileNameIfNeededService indexFileNameIfNeeded)
		{
			_runProjectJsonConverter = runProjectJsonConverter;
			_presenter = presenter;
			_indexFileNameIfNeeded = indexFileNameIfNeeded;
		}

		#endregion

		#region IRequestProcessor<CommandType, ResultType> members

		public async IAsyncEnumerable<ReformatBinaryFormatComponentsResult> Handle(ReformatBinaryFormatComponentsCommand command,
			[EnumeratorCancellation] CancellationToken token = default)
		{
			// Progress is rounded to the nearest percent, so three files give 33, 67 and 100. When
			// both arrays are empty the loops never run, so the division by zero is never reached.
			int allFiles = command.DeviceComponentFiles.Length + command.MacroComponentFiles.Length;
			int processedFiles = 0;
			foreach (string oldMacroFile in command.MacroComponentFiles)
			{
				_presenter.SetProgressValue((int)(++processedFiles * 100d / allFiles + 0.5),
					Resources.ReformatLibraryComponents);
				if (await LoadOldMacroComponent(oldMacroFile, token))
				{
					yield return new(oldMacroFile);
				}
			}

			foreach (string oldComponent in command.DeviceComponentFiles)
			{
				_presenter.SetProgressValue((int)(++processedFiles * 100d / allFiles + 0.5),
					Resources.ReformatLibraryComponents);

				if (await LoadOldDeviceTemplateComponent(oldComponent, token))
				{
					yield return new(oldComponent);
				}
			}

			// Reached only after both loops finish and the caller enumerates to the end.
			_presenter.HideProgress();
		}

		#endregion

		#region Methods

		/// <summary>
		/// Returns true only when both conversion and loading succeed. Cancellation is checked
		/// before the try block, so it leaves Handle as an exception and is not logged as a
		/// conversion error. Access denial reports the destination directory, and any other
		/// exception reports the source file.
		/// </summary>
		private async Task<bool> LoadOldMacroComponent(string oldMacroFile, CancellationToken token)
		{
			token.ThrowIfCancellationRequested();
			// The ".tple" path goes through the indexing service before conversion, and the
			// converter writes to the name that service returns.
			string destinationFile = _indexFileNameIfNeeded.Index(Path.ChangeExtension(oldMacroFile, ".tple"));
			try
			{
				await _runProjectJsonConverter.Run(oldMacroFile, destinationFile);
				await _presenter.LoadMacroComponent(destinationFile);
				_presenter.AddSuccess(string.Format(Resources.ComponentConverted, oldMacroFile));
				return true;
			}
			catch (UnauthorizedAccessException)
			{
				_presenter.AddErrorToLog(string.Format(Resources.UnAutorizedDirectory, Path.GetDirectoryName(destinationFile)));
			}
			catch
			{
				_presenter.AddErrorToLog(string.Format(Resources.ComponentConvertionError, oldMacroFile));
			}

			return false;
		}

		/// <summary>
		/// Follows the same flow as the macro loader, but writes a ".dvtpe" file and loads it as a
		/// device template.
		/// </summary>
		private async Task<bool> LoadOldDeviceTemplateComponent(string oldComponent, CancellationToken token)
		{
			token.ThrowIfCancellationRequested();
			string destinationFile = _indexFileNameIfNeeded.Index(Path.ChangeExtension(oldComponent, ".dvtpe"));
			try
			{
				await _runProjectJsonConverter.Run(oldComponent, destinationFile);
				await _presenter.LoadDeviceTemplateComponent(destinationFile);
				_presenter.AddSuccess(string.Format(Resources.ComponentConverted, oldComponent));
				return true;
			}
			catch (UnauthorizedAccessException)
			{
				_presenter.AddErrorToLog(string.Format(Resources.UnAutorizedDirectory, Path.GetDirectoryName((destinationFile)))); 
			}
			catch
			{
				_presenter.AddErrorToLog(string.Format(Resources.ComponentConvertionError, oldComponent));
			}

			return false;
		}

		#endregion
	}
}
