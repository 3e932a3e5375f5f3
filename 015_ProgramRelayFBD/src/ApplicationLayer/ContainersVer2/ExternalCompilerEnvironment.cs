/*
 * Writes the user's logic program to the connected relay through a modal progress dialog.
 * WriteUserProgram first runs the compiler into an in-memory stream, then shows the programming
 * view owned by the main window. The view's Load handler does the actual work: it generates the
 * program file, checks the device password, uploads the file over Modbus, waits for the reboot and
 * closes the dialog with a result. The caller gets true only when that result is Yes; firmware
 * writing is not supported.
 */
namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2
{
	using global::System;
	using global::System.Collections.Generic;
	using global::System.IO;
	using global::System.Threading;
	using global::System.Threading.Tasks;
	using global::System.Windows.Forms;
	using global::Jalmenex.ExternalInterfaces;
	using global::Jalmenex.ExternalInterfaces.Interfaces;
	using global::Jalmenex.ProgrammableRelay;
	using global::Jalmenex.ProgrammableRelay.Importers;
	using global::Jalmenex.ProgrammableRelay.Series200;
	using global::Jalmenex.ProgrammableRelay.Series200.ContainersVer2;
	using global::ProgramRelayFBD.ApplicationLayer;
	using global::ProgramRelayFBD.Compilers;
	using global::ProgramRelayFBD.DomainLayer.Compilers;
	using global::ProgramRelayFBD.DomainLayer.Interfaces;
	using global::ProgramRelayFBD.Properties;

	/// <summary>Представляет локальный пост обработки программ логики.</summary>
	public sealed class ExternalCompilerEnvironment : IBuildEnvironment
	{
		/// <summary>
		/// Only the build service is null-checked; the password service and main view are stored as
		/// given and dereferenced later when the dialog runs.
		/// </summary>
		public ExternalCompilerEnvironment(BuildCurrentProgramFileService buildingProgramService,
			CheckDevicePasswordService checkDevicePasswordService, IFormView mainView)
		{
			this._buildingProgramService = buildingProgramService ?? throw new ArgumentNullException(nameof(buildingProgramService));
			this._checkDevicePasswordService = checkDevicePasswordService;
			this._mainView = mainView;
		}

		/// <summary>
		/// The compiler run must finish, with its exceptions aggregated, before the dialog opens;
		/// true means OnViewLoad reached the point where the file was written.
		/// </summary>
		public async Task<bool> WriteUserProgram(BaseCompiler compiler, IProgrammingController programmingController,
			IProgrammingView programmingView, DeviceDescription deviceDescription, IEnumerable<IConfigurationParameters> configurationParameters,
			IMessageStreamOut errorStreamOut)
		{
			if (programmingView == null) throw new ArgumentNullException(nameof(programmingView));
			using (var stream = new MemoryStream())
			{
				await TaskExtensions.WithAggregatedExceptions(compiler.RunAsync(stream, true));
				return RunExternalCompiler(programmingView) == DialogResult.Yes;
			}
		}

		/// <summary>
		/// Throws synchronously on call instead of returning a faulted task.
		/// </summary>
		public Task<bool> WritingFirmwareAsync(Stream stream, IProgrammingController programmingController, string version,
			IMessageStreamOut errorStreamOut) => throw new NotSupportedException();

		/// <summary>
		/// The handler is attached before ShowDialog so the upload starts once the window loads;
		/// ShowDialog blocks until OnViewLoad closes the form.
		/// </summary>
		private DialogResult RunExternalCompiler(IProgrammingView view)
		{
			view.Window.Load += this.OnViewLoad;
			return view.ShowDialog((IWin32Window)this._mainView.Window);
		}

		/// <summary>
		/// Every exception is caught here, and the finally block always sets DialogResult and
		/// closes the form, so ShowDialog in RunExternalCompiler returns. The result stays No
		/// unless the write succeeds.
		/// </summary>
		private async void OnViewLoad(Object sender, EventArgs eventArgs)
		{
			var view = (ProgrammingForm)sender;
			var result = DialogResult.No;
			// Captured on the UI thread so progress reports from the Modbus write can be posted
			// back to the form.
			var syncContext = SynchronizationContext.Current;
			var cancellationToken = view.CancellationToken;
			try
			{
				// генерация файла программы
				view.SetProgressValue(0, Resources.FilesBuilding);
				cancellationToken.ThrowIfCancellationRequested();
				var programFileName = await TaskExtensions.WithAggregatedExceptions(
					this._buildingProgramService.GenerateProgramFile(this._mainView.ConnectedDescription.DeviceFamily as ContainersVer2System));
				var password = this._checkDevicePasswordService.GetDevicePassword(this._mainView.Device);
				// On a failed check the user is asked for a new password; an empty entry returns
				// early with result No, otherwise it is saved for the device before uploading.
				if (!await this._checkDevicePasswordService.CheckDevicePassword(this._mainView.Device, password, cancellationToken))
				{
					password = this._checkDevicePasswordService.CreateNewPassword(view,
							$"{Resources.WrongPasswordBold}{Environment.NewLine}{Environment.NewLine}{Resources.ProgramWriteFailPasswordDoNotMatch}");
					if (String.IsNullOrEmpty(password)) return;
					this._checkDevicePasswordService.SetDevicePassword(this._mainView.Device, password);
				}
				// отправка файла программы в прибор
				view.SetProgressValue(0, Resources.String464);
				view.SetProgressValue(1);
				// Each progress value s is shown as s + 3, so a reported 10 displays as 13.
				await TaskExtensions.WithAggregatedExceptions(this.WriteProgramFileToDevice(programFileName, 0xFFF0, s => {
					syncContext.Post(a => { view.SetProgressValue(s + 3); }, null); }, password, cancellationToken));
				// Set before the 10-second reboot delay, so cancelling during that wait keeps Yes.
				result = DialogResult.Yes;
				view.SetProgressValue(-1, Resources.String657);
				// задержка на перезагрузку устройства
				await TaskEx.Delay(10000, cancellationToken);
			}
			catch (Exception exception)
			{
				string error = null;
				switch (exception)
				{
					case OperationCanceledException _:
						{
							if (result != DialogResult.Yes) result = DialogResult.Cancel;
							break;
						}
					case AggregateException aggregateException:
						{
							// Any cancelled inner exception sets Cancel, even after Yes. Each
							// other inner error overwrites error, so only the last one is shown.
							// Returning true marks all as handled.
							aggregateException.Flatten().Handle(item =>
							{
								if (item is OperationCanceledException)
								{
									result = DialogResult.Cancel;
								}
								else error = item.GetBaseException().ToString();
								return true;
							});
							break;
						}
					default:
						{
							error = exception.GetBaseException().ToString();
							break;
						}
				}

				// Cancellations close the dialog silently, while other failures are reported in
				// the main view.
				if (error != null)
					this._mainView.SetErrorMessage(error);
			}
			finally
			{
				view.DialogResult = result;
				view.Close();
			}
		}

		/// <summary>
		/// The file stays open until the Modbus write completes.
		/// </summary>
		private async Task WriteProgramFileToDevice(String programFileName, UInt16 fileAddress, Action<Int32> getProgress, String password, CancellationToken cancellationToken)
		{
			using (var fileStream = File.OpenRead(programFileName))
				await TaskExtensions.WithAggregatedExceptions(_mainView.Device.WriteFileByModbus(fileStream, fileAddress, getProgress, password,
					cancellationToken));
		}

		private readonly BuildCurrentProgramFileService _buildingProgramService;
		private readonly CheckDevicePasswordService _checkDevicePasswordService;
		private readonly IFormView _mainView;
	}
}
