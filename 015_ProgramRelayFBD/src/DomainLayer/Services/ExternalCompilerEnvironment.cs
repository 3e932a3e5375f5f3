/*
 * Writes a user program to a device through an external toolchain. The compiler output goes into a
 * memory stream that is disposed unread. A modal progress form then runs an executable build step
 * and writes its result to the device from its Load handler, closing itself with the outcome. Only
 * a Yes dialog result counts as success, and firmware writing is not supported.
 */
using ProgramRelayFBD.Behaviors;
namespace ProgramRelayFBD.DomainLayer.Services
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Threading;
	using System.Threading.Tasks;
	using System.Windows.Forms;
	using Microsoft.Runtime.CompilerServices;
	using Jalmenex.Compiling;
	using Jalmenex.DeviceContainersVer2;
	using Jalmenex.ExternalInterfaces;
	using Jalmenex.ExternalInterfaces.Interfaces;
	using Jalmenex.General;
	using Jalmenex.ProgrammableRelay;
	using Jalmenex.ProgrammableRelay.Compiling;
	using ProgramRelayFBD.DomainLayer.Interfaces;

	public sealed class ExternalCompilerEnvironment : IBuildEnvironment
	{
		private readonly IFormView _mainView;
		private readonly IBuildingProgramService _buildingService;

		public ExternalCompilerEnvironment(IBuildingProgramService buildingProgramService, IFormView mainView)
		{
			_mainView = mainView;
			_buildingService = buildingProgramService;
		}

		public async Task<bool> WriteUserProgram(
			BaseCompiler compiler,
			IProgrammingController programmingController,
			IProgrammingView programmingView,
			DeviceDescription deviceDescription,
			IEnumerable<IConfigurationParameters> configurationParameters,
			IMessageStreamOut errorStreamOut)
		{
			using (var stream = new MemoryStream())
			{
				// Compilation must complete before the external step starts; any failure here
				// propagates to the caller and no dialog opens.
				await compiler.RunAsync(stream, true, default(CancellationToken), null).WithAggregatedExceptions();

				return RunExternalCompiler() == DialogResult.Yes;
			}
		}

		public Task<bool> WritingFirmwareAsync(
			Stream stream,
			IProgrammingController programmingController,
			string version,
			IMessageStreamOut errorStreamOut)
		{
			throw new System.NotSupportedException();
		}

		/// <summary>
		/// Reads the integer after the last "progressValue=" marker, so "step progressValue=42"
		/// gives 42; any text after the number makes parsing fail and leaves 0.
		/// </summary>
		private static bool TryParseProgress(string value, out int progressValue)
		{
			progressValue = 0;
			if (value == null)
				return false;

			int valueIndex;
			return (valueIndex = value.LastIndexOf("progressValue=", System.StringComparison.Ordinal)) >= 0 &&
				int.TryParse(value.Substring(valueIndex + "progressValue=".Length), out progressValue);
		}

		internal DialogResult RunExternalCompiler()
		{
			using (var tokenSource = new CancellationTokenSource())
			using (var view = new ProgrammingForm(tokenSource))
			{
				// The handler is attached before ShowDialog because the whole write runs from the
				// form's Load event.
				view.Load += OnViewLoad;
				return view.ShowDialog(_mainView.Window);
			}
		}

		/// <summary>
		/// Being async void, it catches every exception itself, and its finally always sets the
		/// dialog result and closes the form, which ends ShowDialog.
		/// </summary>
		private async void OnViewLoad(object sender, System.EventArgs eventArgs)
		{
			var view = (ProgrammingForm)sender;
			var result = DialogResult.No;

			try
			{
				// Captured on the UI thread so that progress callbacks from the write can be
				// posted back to the form.
				var syncContext = SynchronizationContext.Current;
				CancellationToken cancellationToken = view.CancellationToken;
				view.SetProgressValue(1, Properties.Resources.String464);
				cancellationToken.ThrowIfCancellationRequested();

				string batchFileResult = await _buildingService.RunExecutableFileAsync("make_PR210-312.bat", "default.prg", "Logic.log")
					.WithAggregatedExceptions();
				// A port name such as "COM5" becomes "5".
				string deviceNumber = _mainView.Device.PortName.ToUpperInvariant().Replace("COM", string.Empty);
				view.SetProgressValue(2);

				int exitCode =
					await
					_buildingService.WriteProgramFileToDeviceAsync(
						batchFileResult,
						deviceNumber,
						cancellationToken,
						s => syncContext.Post(
							_ =>
							{
								int progress;
								if (TryParseProgress(s, out progress))
									view.SetProgressValue(progress + 3);
							},
							null)).WithAggregatedExceptions();

				// Only exit code 0 counts as success.
				result = exitCode == 0 ? DialogResult.Yes : DialogResult.No;

				view.SetProgressValue(-1, Properties.Resources.String657);

				// Keeps the finished message visible for up to 10 seconds; cancelling during this
				// wait keeps the result of the write.
				await new TaskCompletionSource<bool>().Delay(10000, cancellationToken);
			}
			catch (Exception ex)
			{
				string error = null;

				{
					var aggregateException = ex as System.AggregateException;
					if (aggregateException != null)
					{
						// An inner cancellation sets Cancel even after a successful write, whereas
						// a bare cancellation keeps Yes; for other inner exceptions the last one's
						// message is reported.
						aggregateException.Flatten().Handle(
							item =>
							{
								var exception = item as System.OperationCanceledException;
								if (exception != null)
								{
									result = DialogResult.Cancel;
								}
								else
								{
									error = item.GetBaseException().ToString();
								}

								return true;
							});
					}
					else if (ex is OperationCanceledException)
						result = result == DialogResult.Yes ? result : DialogResult.Cancel;
					else
						error = ex.GetBaseException().ToString();
				}

				if (error != null)
					_mainView.SetErrorMessage(error);
			}
			finally
			{
				// Set in finally so the dialog always closes with No, Yes or Cancel.
				view.DialogResult = result;
				view.Close();
			}
		}
	}
}
