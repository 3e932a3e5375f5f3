/*
 * Groups several tasks of the main form presenter: loading add-on commands through a MEF
 * container, offering application updates, running the device calibration wizard, managing docking
 * panels and the cached visualization module, and writing firmware, configurations and user
 * programs to devices. Calibration and program storing set the shared _isProgramming flag while
 * they run. Calibration also stops device polling first and restarts it on each way out. Firmware
 * writes follow one of two paths, picked by DeviceContainersVer2Specification: the "Cs2" update
 * methods when the description satisfies it, the older methods otherwise.
 */
using CommandProcessor;

using DomainTemplates;


using MVP;

using Nevron.Diagram;
using Nevron.UI.WinForm.Controls;
using Nevron.UI.WinForm.Docking;

using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2.DeviceSystemFiles;
using ProgramRelayFBD.ApplicationLayer.DeviceDiscovery;
using ProgramRelayFBD.ApplicationLayer.Interfaces;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Compilers;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Specifications;
using ProgramRelayFBD.DomainLayer.Events;
using ProgramRelayFBD.DomainLayer.FirmwareAggregate;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.DomainLayer.Project;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.InfrastructureLayer.Adapters.AddOns;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2;
using ProgramRelayFBD.InfrastructureLayer.Adapters.DeviceDiscovery;
using ProgramRelayFBD.InfrastructureLayer.Details;
using ProgramRelayFBD.InfrastructureLayer.Details.ContainersVer2;
using ProgramRelayFBD.InfrastructureLayer.PresentationLayer;
using ProgramRelayFBD.InfrastructureLayer.PresentationLayer.Wizard;
using ProgramRelayFBD.Proxies;
using ProgramRelayFBD.PresentationLayer;
using ProgramRelayFBD.PresentationLayer.Views;

using System;
using Jalmenex.General;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.Updater;

using ProgramRelayFBD.Properties;

using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.ApplicationLayer.Simulation;
using ProgramRelayFBD.Calibrating;
using ProgramRelayFBD.PresentationLayer.Calibrating.ConductWithDat;
using ProgramRelayFBD.PresentationLayer.Calibrating.PR100.Presenters;

using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;

using System.Drawing;
using System.Globalization;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml.Serialization;
using ProgramRelayFBD.Behaviors;
using Jalmenex.General.Interfaces;
namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
	public sealed partial class FormPresenter : BasePresenter<IFormView>, ProgramRelayFBD.IConfigurationParameters, IPipeCommands, INotifyPropertyChanged, ISelectVariableService, ProgramRelayFBD.DomainLayer.Interfaces.IProjectSettingsFacade, Jalmenex.ExternalInterfaces.IDeviceDescriptor, ProgramRelayFBD.DomainLayer.Interfaces.INetworkDevicesInfo, Jalmenex.ExternalInterfaces.IProjectModifier, Jalmenex.ExternalInterfaces.IShowingMessage, ProgramRelayFBD.DomainLayer.Interfaces.IMacroesLoader, ProgramRelayFBD.ApplicationLayer.SchemeEditor.IMainPresenter, ProgramRelayFBD.ApplicationLayer.ISchemeDocumentCollection, ProgramRelayFBD.ApplicationLayer.Simulation.ISimulationController, ProgramRelayFBD.ApplicationLayer.Interfaces.IElementEditorPresenter, DomainTemplates.IDomainEventHandler<ProgramRelayFBD.DomainLayer.Project.DeviceTargetWasDeployedEvent>, ILoadVisualizationModuleService
	{
		/// <summary>
		/// The aggregate catalog is empty, so the container holds only the values composed by hand
		/// below. Add-ons loaded by _addOnsInstallerFacade resolve their command processors and
		/// event aggregator from it by contract name.
		/// </summary>
		private async Task<IList<NCommand>> GetAddOnCommands(IWin32Window owner)
		{
			using (AggregateCatalog catalog = new AggregateCatalog())
			{
				using (CompositionContainer container = new CompositionContainer(catalog, Array.Empty<ExportProvider>()))
				{
					GetFirmwareService getFirmwareService = new GetFirmwareService(new FirmwareBrandRepository(_mapVersions), new FirmwareFileRepository(new DeviceDescriptionFileRepository(), _packagePathProvider, _targetPathProvider));
					// The "ReplicationAddOn" contract gets both a command processor and the event
					// aggregator (next line), so an add-on importing by that name can receive
					// either.
					AttributedModelServices.ComposeExportedValue<ICommandProcessor>(container, "ReplicationAddOn", new ReplicationAddOnCommandHandler(getFirmwareService, _eventAggregator, _view, _externalBuildingEnvironmentFactory, _mappingParameterRepository, _projectSettingsModelRepo, _stFunctionRepo, _stFunctionBlockRepo, _readDevicePacketFile, _stContextProcessor, _runProgramBuilderFile, _standardFunctionBlockRepo, _packagePathProvider, null));
					AttributedModelServices.ComposeExportedValue<IEventAggregator>(container, "ReplicationAddOn", _eventAggregator);
					AttributedModelServices.ComposeExportedValue<ICommandProcessor>(container, "OpcExport", new OpcExportProcessor(this));
					AttributedModelServices.ComposeExportedValue<ICommandProcessor>(container, "CloudExport", new CloudExportProcessor(this));
					AttributedModelServices.ComposeExportedValue<ICommandProcessor>(container, "JalmenexDeviceConfiguration", new JalmenexDeviceConfigurationProcessor(this, _eventAggregator, _stFunctionRepo, _stFunctionBlockRepo, _stContextProcessor, _standardFunctionBlockRepo, null));
					// This export has no contract name, so imports that ask only for
					// IEventAggregator resolve to the same aggregator.
					AttributedModelServices.ComposeExportedValue<IEventAggregator>(container, _eventAggregator);
					// ToArray enumerates the loaded commands while the container and catalog are
					// still inside their using blocks; they are disposed only after this line
					// completes.
					return (await _addOnsInstallerFacade.LoadCommandFromAddons(container, owner).WithAggregatedExceptions()).ToArray();
				}
			}
		}

		private IEnumerable<DeviceDescription> GetAllModuleDescriptions()
		{
			return ModuleDescriptionAgent.Instance.GetModuleDescriptions();
		}

		/// <summary>
		/// An empty or null version means no update was found (CheckApplicationNewVersionAsync
		/// returns an empty string in that case), so no popup is shown. Closing the popup triggers
		/// OnNotifyClosed.
		/// </summary>
		private void ShowCriticalUpdateMessage(string newVersion, string criticalUpdateAddress, Form1 mainForm)
		{
			if (!string.IsNullOrEmpty(newVersion))
			{
				mainForm.PopupNotifyService.ShowUpdateMessage(new UpdateMessageItem(Brand.Current.AppTitle, string.Format(Resources.String666, newVersion), criticalUpdateAddress), JalmenexSystemImages.Information).Closed += OnNotifyClosed;
			}
		}

		private void ShowNewReleaseMessage(string newVersion, string newReleaseAddress, IFormView mainForm)
		{
			if (!string.IsNullOrEmpty(newVersion))
			{
				mainForm.PopupNotifyService.ShowUpdateMessage(new UpdateMessageItem(Brand.Current.AppTitle, string.Format(Resources.String665, newVersion), newReleaseAddress), JalmenexSystemImages.Information).Closed += OnNotifyClosed;
			}
		}

		/// <summary>
		/// Raised when an update popup closes. An ObjectDisposedException from refreshing the
		/// updates status panel is swallowed, so closing a popup never ends in an unhandled
		/// exception.
		/// </summary>
		private void OnNotifyClosed()
		{
			try
			{
				FireUpdatesStatusPanelShowing();
			}
			catch (ObjectDisposedException)
			{
			}
		}

		/// <summary>
		/// Only the first two parts of the executing assembly's version are kept; for example
		/// 3.7.1024.0 gives "3.7".
		/// </summary>
		internal string GetMajorMinorVersion()
		{
			Version version = Assembly.GetExecutingAssembly().GetName().Version;
			return $"{version.Major}.{version.Minor}";
		}

		/// <summary>
		/// Downloads and parses "config.cfg" from the given address, caching under the user's app
		/// data folder, then picks the version of the one executable entry whose CheckDisabled is
		/// false. No such entry or a FormatException gives an empty string. The final continuation
		/// runs on _currentTaskScheduler.
		/// </summary>
		internal Task<string> CheckApplicationNewVersionAsync(string address)
		{
			LoaderOfUpdates updater = new LoaderOfUpdates(address, System.Windows.Forms.Application.UserAppDataPath);
			// If opening the file faulted, t.Result rethrows inside the first continuation, and
			// ThrowIfHasException then passes the fault on to the caller's task.
			return updater.OpenFileAsync("config.cfg").ContinueWith((Task<Stream> t) => updater.AnalyzeConfigFile(t.Result), TaskContinuationOptions.ExecuteSynchronously).ContinueWith(delegate(Task<Task> t)
			{
				t.ThrowIfHasException();
				try
				{
					return updater.GetExecutableParameters().SingleOrDefault((Jalmenex.Updater.Parameter item) => !item.CheckDisabled)?.Version ?? string.Empty;
				}
				catch (FormatException)
				{
					return string.Empty;
				}
			}, _currentTaskScheduler);
		}

		/// <summary>
		/// Picks the first wizard page from the description's calibration type. Binary and DAT
		/// share the same PR200 page. Any other value, NotCalibrating included, throws
		/// NotSupportedException; OnCalibratingDevice filters NotCalibrating devices out before
		/// calling this.
		/// </summary>
		private static IWizardPage CreateCalibrationEntryPage(DeviceDescription deviceDescription, Device device)
		{
			switch (deviceDescription.TypeCalibration)
			{
			case TypeCalibration.SelectingAndWriting:
				return new PageSelect(deviceDescription, device);
			case TypeCalibration.Binary:
			case TypeCalibration.DAT:
				return new ProgramRelayFBD.Calibrating.PR200.Views.ElementSelectionPage(new ProgramRelayFBD.Calibrating.PR200.Presenters.ElementSelectionPresenter(new ProgramRelayFBD.Calibrating.PR200.Models.CalibratingDataModel(deviceDescription), device), device);
			case TypeCalibration.OldDeviceDAT:
				return new ProgramRelayFBD.PresentationLayer.Calibrating.PR100.Presenters.ElementSelectionPage(new DatElementSelectionPresenter(deviceDescription, device, new ProgramRelayFBD.Calibrating.PR200.Models.CalibratingDataModel(deviceDescription)));
			case TypeCalibration.PRM:
				return new ProgramRelayFBD.Calibrating.PR200.Views.ElementSelectionPage(new ProgramRelayFBD.Calibrating.PRMx3.PrmElementSelectionPresenter(new ProgramRelayFBD.Calibrating.PR200.Models.CalibratingDataModel(deviceDescription), device, deviceDescription.Name), device);
			case TypeCalibration.DATConducting:
				return new ConductElementSelectionPage(device, deviceDescription, new DatElementSelectionPresenter(deviceDescription, device, new ProgramRelayFBD.Calibrating.PR200.Models.CalibratingDataModel(deviceDescription)));
			default:
				throw new NotSupportedException();
			}
		}

		/// <summary>
		/// async void event handler. It stops polling, detects the main device and its modules,
		/// lets the user choose one that supports calibration, and runs the wizard on it.
		/// Afterwards it re-enables the device logic, waits, and restarts polling.
		/// </summary>
		private async void OnCalibratingDevice(object sender, EventArgs e)
		{
			if (_view.ConnectedDescription == null)
			{
				throw new InvalidOperationException(Resources.String438);
			}
			// Polling is stopped before detection and restarted on each return path below: no
			// calibratable device, dialog cancelled, and the finally block after the wizard.
			await _pollDeviceService.StopPollingDevices();
			IList<(uint Number, IDevice Device, DeviceDescription Description)> detectedDevices;
			try
			{
				Cursor.Current = Cursors.WaitCursor;
				// Detection starts at the main device and walks to its modules. The empty delegate
				// discards progress reports. The finally block restores the cursor even if
				// detection throws.
				detectedDevices = new global::ProgramRelayFBD.ApplicationLayer.DeviceDiscovery.DetectDevicesService(_deviceTargetRepo).DetectStartingFromMainDevice(_view.Device, delegate
				{
				}).ToList();
			}
			finally
			{
				Cursor.Current = Cursors.Default;
			}
			// Only the names of devices whose TypeCalibration is not NotCalibrating reach the
			// selection dialog.
			List<string> names = (from item in detectedDevices
				where item.Description.TypeCalibration != TypeCalibration.NotCalibrating
				select item.Description.Name).ToList();
			if (!names.Any())
			{
				ShowMessage(Properties.Resources.CalibrationNotSupportedForCurrentDeviceWithModules, MessageBoxButtons.OK, JalmenexSystemImages.Exclamation, null, null, null);
				await _pollDeviceService.StartPollingDevices(null);
				return;
			}
			IDevice device;
			DeviceDescription connectedDescription;
			using (ProgramRelayFBD.PresentationLayer.Views.SelectDeviceCalibrationView view = new ProgramRelayFBD.PresentationLayer.Views.SelectDeviceCalibrationView(names))
			{
				if (view.ShowDialog(_view.Window) != DialogResult.OK)
				{
					await _pollDeviceService.StartPollingDevices(null);
					return;
				}
				(uint Number, IDevice Device, DeviceDescription Description) selection = detectedDevices.First(d => d.Description.Name.Equals(view.SelectedItem));
				device = selection.Device;
				connectedDescription = selection.Description;
			}
			// Stays true through the wizard and the cleanup below, and is cleared only after
			// polling has been restarted.
			_isProgramming = true;
			try
			{
				// The cast to Device in the next statement means the selected device must be of
				// the concrete Device type.
				device.TryOpenPort();
				using WizardForm wizardForm = new WizardForm(new IWizardPage[1]
				{
					CreateCalibrationEntryPage(connectedDescription, (Device)device)
				}, connectedDescription);
				wizardForm.ShowDialog(_view.Window);
			}
			finally
			{
				// The port is opened again after the wizard closes, before logic is re-enabled on
				// the device.
				device.TryOpenPort();
				try
				{
					// EnableLogic runs on a pool thread so the UI thread is not blocked. Its
					// errors are shown in a message box and not rethrown, so the polling restart
					// below still happens.
					await Task.Run(delegate
					{
						device.EnableLogic(connectedDescription);
					});
				}
				catch (Exception ex)
				{
					Jalmenex.MessageBox.MessageBoxEx.Show(ex.Message, Brand.Current.AppTitle, MessageBoxButtons.OK, JalmenexSystemImages.Error, _view.Window, null, null);
				}
				// Waits 4000 ms after logic is re-enabled before polling resumes.
				await Task.Delay(4000);
				await _pollDeviceService.StartPollingDevices(null);
				_isProgramming = false;
			}
		}

		public IEnumerable<T> GetDeviceOptions<T>()
		{
			return _projectSettingsModelRepo.GetAll().GetAllModelInfos().OfType<T>();
		}

		/// <summary>
		/// Groups every Modbus device model by slot number, keeping enumeration order within each
		/// slot. For example, devices a and b in slot 1 and c in slot 3 give {1: [a, b], 3: [c]}.
		/// </summary>
		internal IDictionary<int, List<IModbusDevice>> GetDevicesSortedBySlotNumber()
		{
			IEnumerable<IModbusDevice> modbusDevices = _projectSettingsModelRepo.GetAll().GetAllModelInfos().OfType<IModbusDevice>();
			Dictionary<int, List<IModbusDevice>> dictionary = new Dictionary<int, List<IModbusDevice>>();
			foreach (IModbusDevice item in modbusDevices)
			{
				int slotNumber = item.GetSlotNumber();
				if (dictionary.TryGetValue(slotNumber, out var value))
				{
					value.Add(item);
				}
				else
				{
					dictionary[slotNumber] = new List<IModbusDevice>(new IModbusDevice[1] { item });
				}
			}
			return dictionary;
		}

		/// <summary>
		/// Keeps the menu command's check mark in step with the panel's current visibility.
		/// </summary>
		internal void OnStatePanel(NCommand command, Control panel)
		{
			command.Checked = panel.Visible;
		}

		/// <summary>
		/// Flips the check state first, then shows the panel when it is now checked and closes it
		/// otherwise.
		/// </summary>
		internal void OnShowPanel(NCommand command, NDockingPanel panel)
		{
			command.Checked = !command.Checked;
			if (command.Checked)
			{
				ShowDockingPanel(panel);
			}
			else
			{
				panel.Close();
			}
		}

		/// <summary>
		/// The dock, float and move steps run inside one batch operation on the dock manager. The
		/// panel is docked right in the root zone, then floated. Its floating window is placed at
		/// half the size difference: a 1200x800 main window and a 400x300 panel give location (400,
		/// 250).
		/// </summary>
		internal void ShowDockingPanel(NDockingPanel panel)
		{
			_view.DockManager.StartBatchOperation();
			panel.PerformDock(_view.DockManager.RootContainer.RootZone, DockStyle.Right);
			panel.Float();
			Control topLevelControl = panel.TopLevelControl;
			if (topLevelControl != null)
			{
				topLevelControl.Location = new Point((_view.Window.Width - topLevelControl.Width) / 2, (_view.Window.Height - topLevelControl.Height) / 2);
			}
			_view.DockManager.EndBatchOperation();
		}

		/// <summary>
		/// Disposes the cached module only if it implements IDisposable, but clears the reference
		/// in either case.
		/// </summary>
		public void DisposeVisualizationModule()
		{
			if (_moduleVisualization != null)
			{
				(_moduleVisualization as IDisposable)?.Dispose();
				_moduleVisualization = null;
			}
		}

		/// <summary>
		/// Returns the cached module when its type's full name matches nameClass, ignoring case.
		/// fileName is not compared, so a match returns the cached instance whatever the file.
		/// Otherwise the old module is disposed and a new one is loaded and cached.
		/// </summary>
		public IModuleVisualization LoadVisualizationModule(string fileName, string nameClass)
		{
			if (_moduleVisualization != null && string.Equals(_moduleVisualization.GetType().FullName, nameClass, StringComparison.OrdinalIgnoreCase))
			{
				return _moduleVisualization;
			}
			DisposeVisualizationModule();
			return _moduleVisualization = _visualizationModuleLoader.LoadVisualizationModule(fileName, nameClass, this);
		}

		/// <summary>
		/// Shows the programming dialog modally, then rethrows any error the presenter recorded.
		/// The finally block clears _isProgramming even when that rethrow happens.
		/// </summary>
		public void StoreToDevice(ProgrammingPresenter programmingPresenter)
		{
			_isProgramming = true;
			try
			{
				programmingPresenter.ShowView(_view.Window);
				programmingPresenter.ThrowIfHasException();
			}
			finally
			{
				_isProgramming = false;
			}
		}

		/// <summary>
		/// Requires an open project document and throws InvalidOperationException otherwise. The
		/// IsModified setter is called only when the flag is still false.
		/// </summary>
		public void SetModifiedProject()
		{
			DrawingDocument projectDocument = _view.GetProjectDocument();
			if (projectDocument == null)
			{
				throw new InvalidOperationException();
			}
			if (!projectDocument.IsModified)
			{
				projectDocument.IsModified = true;
			}
		}

		public void RemoveAllMacroTemplates()
		{
			_view.LibraryPresenter.ClearMacroCollection();
		}

		internal DeviceDescription SelectDevice()
		{
			return _selectDeviceService.AmongAllDevices(_view.ConnectedDescription);
		}

		/// <summary>
		/// Returns null when the document is null or its client is not an IViewPanel.
		/// </summary>
		public static IDocumentContainer GetMainView(NUIDocument document)
		{
			return (document?.Client as IViewPanel)?.GetMainView();
		}

		private static IProgrammingController CreateProgrammingController(global::Jalmenex.ExternalInterfaces.IDeviceCommunication deviceCommunication)
		{
			return new Programming.ProgrammingDeviceController(deviceCommunication);
		}

		/// <summary>
		/// Updates a device that answered on the connection as the main device, without writing a
		/// program. The Cs2 method is chosen when the description satisfies the ContainersVer2
		/// specification.
		/// </summary>
		internal async Task<bool> WriteFirmwareToConnectedDeviceAsync(Device device, DeviceDescription connectedDevice)
		{
			global::ProgramRelayFBD.ApplicationLayer.UpdateDeviceFirmwareService updateDeviceFirmwareService = CreateUpdateDeviceFirmwareService(device, connectedDevice, new DefaultErrorStreamOut(_view.Window), isMainDevice: true, isWritingProgram: false);
			bool result;
			if (new DeviceContainersVer2Specification().IsSatisfied(connectedDevice))
			{
				result = await updateDeviceFirmwareService.UpdateConnectedCs2Device(connectedDevice, _showProgrammingViewService, device);
			}
			else
			{
				result = await updateDeviceFirmwareService.UpdateConnectedDevice(connectedDevice, _showProgrammingViewService, device);
			}
			return result;
		}

		/// <summary>
		/// Used when the device cannot identify itself: the user selects a firmware description
		/// first, and a null selection returns false. A Device is updated through the Cs2 or
		/// classic path, a PrmDevice through the PRM path, and any other device type throws
		/// InvalidOperationException.
		/// </summary>
		internal async Task<bool> WriteFirmwareToDeadDevice(Device mainDevice, DeviceDescription connectedDescription)
		{
			global::ProgramRelayFBD.ApplicationLayer.SelectDeviceFirmwareService selectDeviceFirmwareService = new global::ProgramRelayFBD.ApplicationLayer.SelectDeviceFirmwareService(new FirmwareFileRepository(new DeviceDescriptionFileRepository(), _packagePathProvider, _targetPathProvider), _deviceTargetRepo, _showSelectFirmwareForm);
			ApplicationLayer.BoundaryDataObjects.DeviceDescriptionData selectedDeviceData = selectDeviceFirmwareService.SelectBy(connectedDescription, _mapVersions, mainDevice);
			if (selectedDeviceData == null)
			{
				return false;
			}
			bool isCs2 = new DeviceContainersVer2Specification().IsSatisfied(selectedDeviceData.DeviceDescription);
			global::ProgramRelayFBD.ApplicationLayer.UpdateDeviceFirmwareService updateDeviceFirmwareService = CreateUpdateDeviceFirmwareService(isCs2, selectedDeviceData.Device is Device, selectedDeviceData);
			IDevice selectedDevice = selectedDeviceData.Device;
			bool result;
			if (selectedDevice is Device)
			{
				if (isCs2)
				{
					result = await updateDeviceFirmwareService.UpdateSelectedCs2Device(selectedDeviceData.DeviceDescription, _showProgrammingViewService, selectedDeviceData.Device);
				}
				else
				{
					result = await updateDeviceFirmwareService.UpdateSelectedDevice(selectedDeviceData.DeviceDescription, _showProgrammingViewService);
				}
			}
			else if (selectedDevice is PrmDevice)
			{
				result = await updateDeviceFirmwareService.UpdateSelectedPrmDevice(selectedDeviceData.DeviceDescription, _showProgrammingViewService, selectedDeviceData.Device);
			}
			else
			{
				throw new InvalidOperationException();
			}
			return result;
		}

		/// <summary>
		/// Module descriptions are keyed by their Dev string in upper case, and extension models
		/// are looked up by HardwareDev in upper case. A model with no matching description throws
		/// ProgrammableRelayException. The main device takes slot 0 and each extension takes its
		/// SlotNumber plus one, so an extension at SlotNumber 0 becomes slot 1. The extension query
		/// is deferred, so these lookups run only when the sequence is enumerated.
		/// </summary>
		internal DevicesConfiguration CreateDevicesConfiguration()
		{
			Dictionary<string, DeviceDescription> dictionary = GetAllModuleDescriptions().ToDictionary((DeviceDescription item) => item.Dev.ToUpperInvariant());
			IEnumerable<ConfigurationItem> extensionModuleItems = from item in _projectSettingsModelRepo.GetDeviceExtensionModels()
				select CreateConfigurationItem(deviceDescription: dictionary.TryGetValue(item.HardwareDev.ToUpper(CultureInfo.InvariantCulture), out DeviceDescription value) ? value.Clone() : throw new ProgrammableRelayException(string.Format(ProgramRelayFBD.Properties.Resources.DeviceNotSupported, item.Name)), slotNumber: item.SlotNumber + 1);
			return new DevicesConfiguration(new ConfigurationItem[1] { CreateConfigurationItem(_currentDeviceDescription.Clone(), 0u) }.Concat(extensionModuleItems));
		}

		/// <summary>
		/// Every item, modules included, loads its firmware version through a repository created
		/// with isMainDevice true. A missing version throws ProgrammableRelayException.
		/// </summary>
		private ConfigurationItem CreateConfigurationItem(DeviceDescription deviceDescription, uint slotNumber)
		{
			FirmwareVersion firmwareVersion = CreateFirmwareRepository(deviceDescription.DeviceFamily, isMainDevice: true).LoadVersionOnlyByDeviceDescription(deviceDescription) ?? throw new ProgrammableRelayException(ProgramRelayFBD.Properties.Resources.String34);
			return new ConfigurationItem(deviceDescription, firmwareVersion.ToString())
			{
				SlotNumber = slotNumber
			};
		}

		/// <summary>
		/// Passes the compiler's own configuration parameters, together with the given controller,
		/// view and error output, to the build environment's write step.
		/// </summary>
		internal Task<bool> WriteUserProgramAsync(DeviceDescription deviceDescription, BaseCompiler compiler, IBuildEnvironment buildEnvironment, IProgrammingController programmingController, IProgrammingView programmingView, IMessageStreamOut errorStreamOut)
		{
			return buildEnvironment.WriteUserProgram(compiler, programmingController, programmingView, deviceDescription, compiler.GetConfigurationParameters(), errorStreamOut);
		}

		/// <summary>
		/// When the device supports a protection key and the project has a key file, the user is
		/// asked first, and answering No cancels the write. The previous compilation task is
		/// cancelled before this one runs. Firmware-version-with-asterisk errors and compiler
		/// errors are reported by message text only; any other base exception is written as a
		/// whole. The token source is disposed in every case.
		/// </summary>
		internal async Task WriteProgram(IMessageAdapter messageStreamOut)
		{
			if (_currentDeviceDescription.CanSetKey && HasProjectProgramKeyFile() && Jalmenex.MessageBox.MessageBoxEx.Show(ProgramRelayFBD.Properties.Resources.WouldLikeRewriteProtectionKey, Brand.Current.AppTitle, MessageBoxButtons.YesNo, JalmenexSystemImages.Information, _view.Window, null, null) == DialogResult.No)
			{
				return;
			}
			CancellationTokenSource tokenSource = new CancellationTokenSource();
			try
			{
				await _compilationTaskLauncher.CancelPreviousTaskAndRunNext(() => StoreProgramToDeviceAsync(messageStreamOut, CreateProgrammingController(new DeviceCommunication(_view.Device, _currentDeviceDescription)), null, tokenSource.Token), tokenSource).WithAggregatedExceptions();
			}
			catch (AggregateException e)
			{
				Exception baseException = e.Flatten().GetBaseException();
				if (!(baseException is FirmwareVersionContainsAsteriskException) && !(baseException is CompilerException))
				{
					messageStreamOut.WriteMessage(baseException, null);
				}
				else
				{
					messageStreamOut.WriteMessage(baseException.Message);
				}
			}
			finally
			{
				tokenSource.Dispose();
			}
		}

		/// <summary>
		/// Builds the firmware update service from four parts: a firmware repository for the device
		/// family, a firmware writer, a system-file writer that checks the device password, and a
		/// service that waits for the device through _taskDelayService.
		/// </summary>
		private global::ProgramRelayFBD.ApplicationLayer.UpdateDeviceFirmwareService CreateUpdateDeviceFirmwareService(IDevice device, DeviceDescription deviceDescription, IMessageStreamOut messageStreamOut, bool isMainDevice, bool isWritingProgram)
		{
			global::ProgramRelayFBD.DomainLayer.IFirmwareRepository firmwareFileRepo = CreateFirmwareRepository(deviceDescription.DeviceFamily, isMainDevice);
			IWriteFirmwareService writeFirmwareService = CreateWriteFirmwareService(device, deviceDescription, isWritingProgram);
			WriteDeviceSystemFilesService customFileWriter = new WriteDeviceSystemFilesService(device, new DeviceSystemFileRepository(_readDevicePacketFile, _packagePathProvider, _targetPathProvider), CreateCheckDevicePasswordService());
			return new global::ProgramRelayFBD.ApplicationLayer.UpdateDeviceFirmwareService(firmwareFileRepo, writeFirmwareService, messageStreamOut, customFileWriter, _view.Window, new WaitForDeviceService(device, _taskDelayService));
		}
	}
}
