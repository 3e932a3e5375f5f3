/*
 * Handles the main window's device and tooling actions: loading add-on commands through a MEF
 * container, showing update notifications, running the calibration wizard, writing firmware,
 * building the device configuration and writing the user program. Calibration and StoreToDevice
 * set _isProgramming while they talk to the device and clear it in finally blocks, so it is
 * cleared after errors as well. The calibration flow stops device polling first and restarts it on
 * every exit path. Firmware writing builds an UpdateDeviceFirmwareService through
 * CreateUpdateDeviceFirmwareService and then picks the containers-v2 or classic update call by
 * checking the device description against DeviceContainersVer2Specification.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using CommandProcessor;
using Nevron.UI.WinForm.Controls;
using Nevron.UI.WinForm.Docking;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.General;
using Jalmenex.MessageBox;
using Jalmenex.ProgrammableRelay;
using Jalmenex.Updater;
using ProgramRelayFBD.Properties;
using ProgramRelayFBD.Proxies;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Compilers;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Specifications;
using ProgramRelayFBD.DomainLayer.FirmwareAggregate;
using ProgramRelayFBD.InfrastructureLayer.Details;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.ApplicationLayer.DeviceDiscovery;
using ProgramRelayFBD.ApplicationLayer.Series200;
using ProgramRelayFBD.InfrastructureLayer.Adapters.AddOns;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2;
using ProgramRelayFBD.InfrastructureLayer.Adapters.DeviceDiscovery;
using ProgramRelayFBD.InfrastructureLayer.PresentationLayer.Wizard;
using ProgramRelayFBD.PresentationLayer;
using ProgramRelayFBD.PresentationLayer.Calibrating;
using ProgramRelayFBD.PresentationLayer.Calibrating.PR100.Presenters;
using ProgramRelayFBD.PresentationLayer.Views;
using ProgramRelayFBD.Behaviors;
using Jalmenex.General.Interfaces;

// ReSharper disable IdentifierTypo

namespace ProgramRelayFBD.InfrastructureLayer.Adapters;

/// <summary>
/// Главное окно приложения
/// </summary>
public sealed partial class FormPresenter
{
    /// <summary>
    /// Registers this application's services as exported values in a MEF container with an empty
    /// catalog, then lets the add-on facade compose add-ons against it and collects their commands.
    /// </summary>
    private async Task<IList<NCommand>> GetAddOnCommands(IWin32Window owner)
    {
        // The catalog and container are disposed when the method returns, which is only after the
        // awaited add-on load has finished.
        using var catalog = new AggregateCatalog();
        using var container = new CompositionContainer(catalog);
            
        var getFirmwareService 
            = new GetFirmwareService(
                new FirmwareBrandRepository(_mapVersions),
                new FirmwareFileRepository(
                    new DeviceDescriptionFileRepository(),
                    _packagePathProvider));
            
        // Множественные конфигурации
        var repeatProcessor = new ReplicationAddOnCommandHandler(
            getFirmwareService,
            _eventAggregator,
            _view, 
            _externalBuildingEnvironmentFactory, 
            _mappingParameterRepository, 
            _projectSettingsModelRepo, 
            _stFunctionRepo, 
            _stFunctionBlockRepo,
            _readDevicePacketFile, 
            _stContextProcessor, 
            _runProgramBuilderFile,
            _standardFunctionBlockRepo,
            _packagePathProvider);
                
        // The replication processor and the event aggregator share the "ReplicationAddOn" contract
        // name but are exported as different types, so an import picks between them by type.
        AttributedModelServices.ComposeExportedValue< ICommandProcessor>(container,"ReplicationAddOn", repeatProcessor);
        AttributedModelServices.ComposeExportedValue(container,"ReplicationAddOn", _eventAggregator);

        // OPC Export for PR
        AttributedModelServices.ComposeExportedValue<ICommandProcessor>(
            container,
            "OpcExport",
            new OpcExportProcessor(this));

        // JalmenexCloud Upload
        AttributedModelServices.ComposeExportedValue< ICommandProcessor>(
            container,
            "CloudExport",
            new CloudExportProcessor(this)); 
            
        // Комбинированная настройка устройства 
        AttributedModelServices.ComposeExportedValue< ICommandProcessor>(
            container,
            "JalmenexDeviceConfiguration",
            new JalmenexDeviceConfigurationProcessor(
                this, 
                _eventAggregator, 
                _stFunctionRepo, 
                _stFunctionBlockRepo, 
                _stContextProcessor,
                _standardFunctionBlockRepo));
            
        // Exporting the event aggregator again without a contract name also serves imports that
        // ask for it by type alone.
        AttributedModelServices.ComposeExportedValue(container, _eventAggregator);
           
        // ToArray copies the commands while the container is still alive, before the using
        // declarations dispose it.
        return (await _addOnsInstallerFacade.LoadCommandFromAddons(container, owner).WithAggregatedExceptions()).ToArray();
    }

    private IEnumerable<DeviceDescription> GetAllModuleDescriptions() =>
        ModuleDescriptionAgent.Instance.GetModuleDescriptions();
        
    private void ShowCriticalUpdateMessage(
        string newVersion,
        string criticalUpdateAddress, 
        Form1 mainForm)
    {
        // A null or empty version means no update was found, so no popup is shown.
        if (string.IsNullOrEmpty(newVersion))
        {
            return;
        }

        var item = new UpdateMessageItem(
            Brand.Current.AppTitle, 
            string.Format(Resources.String666, newVersion),
            criticalUpdateAddress);
            
        // When the popup closes, OnNotifyClosed shows the updates status panel.
        var notify = mainForm.PopupNotifyService.ShowUpdateMessage(item, JalmenexSystemImages.Information);
        notify.Closed += OnNotifyClosed;
    }
        
    private void ShowNewReleaseMessage(string newVersion, string newReleaseAddress, IFormView mainForm)
    {
        // Same empty-version rule as the critical update message; only the message text resource
        // differs.
        if (string.IsNullOrEmpty(newVersion))
        {
            return;
        }

        var item = new UpdateMessageItem(
            Brand.Current.AppTitle,
            string.Format(Resources.String665, newVersion),
            newReleaseAddress);

        var notify = mainForm.PopupNotifyService.ShowUpdateMessage(item, JalmenexSystemImages.Information);
        notify.Closed += OnNotifyClosed;
    }
        
    // ReSharper disable once TooManyDeclarations
    private void OnNotifyClosed()
    {
        // An ObjectDisposedException while showing the status panel is ignored, so a popup that
        // closes after the objects it touches are disposed raises no error.
        try
        {
            FireUpdatesStatusPanelShowing();
        }
        catch (ObjectDisposedException)
        {
        }
    }

    internal string GetMajorMinorVersion()
    {
        var objectVersion = Assembly.GetExecutingAssembly().GetName().Version;
        return $"{objectVersion.Major}.{objectVersion.Minor}";
    }

    internal Task<string> CheckApplicationNewVersionAsync(string address)
    {
        // Downloaded update files are kept under the user's application data folder.
        var updater =
            new LoaderOfUpdates(
                address,
                Application.UserAppDataPath);

        // Three steps run in order: download config.cfg, analyze it, then read the executable's
        // version. Reading t.Result throws if the download failed, so that failure faults the
        // analysis step too.
        return updater
            .OpenFileAsync("config.cfg")
            .ContinueWith(
                t => updater.AnalyzeConfigFile(t.Result), // ReSharper disable once AsyncVoidLambda
                TaskContinuationOptions.ExecuteSynchronously)
            .ContinueWith(
                t =>
                {
                    // A failure from the earlier steps is surfaced here, on _currentTaskScheduler,
                    // rather than turned into an empty result.
                    t.ThrowIfHasException();

                    try
                    {
                        // Takes the single executable entry that is not check-disabled. With no
                        // such entry the result is an empty string, which the update message
                        // methods above treat as no update. Two or more such entries make
                        // SingleOrDefault throw InvalidOperationException, which is not caught
                        // here.
                        return updater.GetExecutableParameters()
                            .SingleOrDefault(item => !item.CheckDisabled)?.Version ?? string.Empty;
                    }
                    catch (FormatException)
                    {
                        return string.Empty;
                    }
                }, _currentTaskScheduler);
    }
        
    /// <summary>
    /// Chooses the first wizard page from the description's calibration type. DatCalibrating and
    /// UsoCalibrating share one page. DatFileCalibrating and DatFileConductCalibrating both use
    /// DatElementSelectionPresenter but get different pages. Any other value, None included, throws
    /// NotSupportedException; OnCalibratingDevice filters out None before calling this.
    /// </summary>
    private static IWizardPage CreateCalibrationEntryPage(DeviceDescription deviceDescription, Device device)
    {
        IWizardPage pageSelect;

        switch (deviceDescription.TypeCalibration)
        {
            case TypeCalibration.Calibrating:
                pageSelect = new Calibrating.PageSelect(deviceDescription, device);
                break;

            case TypeCalibration.DatCalibrating:
            case TypeCalibration.UsoCalibrating:
                var presenter103 =
                    new Calibrating.PR200.Presenters.ElementSelectionPresenter(
                        new Calibrating.PR200.Models.CalibratingDataModel(
                            deviceDescription),
                        device);

                pageSelect = new Calibrating.PR200.Views.ElementSelectionPage(presenter103, device);
                break;

            case TypeCalibration.DatFileCalibrating:
                var presenter104 =
                    new DatElementSelectionPresenter(
                        deviceDescription,
                        device,
                        new Calibrating.PR200.Models.CalibratingDataModel(deviceDescription));
                    
                pageSelect = new ElementSelectionPage(presenter104);
                break;

            case TypeCalibration.ElementCalibrating:
                var presenter105 =
                    new Calibrating.PRMx3.PrmElementSelectionPresenter(
                        new Calibrating.PR200.Models.CalibratingDataModel(deviceDescription),
                        device,
                        deviceDescription.Name);
                
                pageSelect = new Calibrating.PR200.Views.ElementSelectionPage(presenter105, device);
                break;

            case TypeCalibration.DatFileConductCalibrating:
                var conductElementPresenter =
                    new DatElementSelectionPresenter(
                        deviceDescription,
                        device,
                        new Calibrating.PR200.Models.CalibratingDataModel(deviceDescription));
                    
                pageSelect =
                    new ProgramRelayFBD.PresentationLayer.Calibrating.ConductWithDat.ConductElementSelectionPage(
                        device, deviceDescription, conductElementPresenter);
                break;

            default:
                throw new NotSupportedException();
        }

        return pageSelect;
    }
        
    private async void OnCalibratingDevice(object sender, EventArgs e)
    {
        // This check runs before polling is stopped, so throwing here leaves polling running.
        if (_view.ConnectedDescription == null)
        {
            throw new InvalidOperationException(Resources.String438);
        }
            
        // Polling is stopped before detection and the wizard, and it restarts on every exit path
        // below.
        await _pollDeviceService.StopPollingDevices();
            
        IDevice device;
        DeviceDescription connectedDescription;
            
        IList<(uint Slot, IDevice Device, DeviceDescription Description)> detectedDevices;

        try
        {
            Cursor.Current = Cursors.WaitCursor;
            // Detects the main device and its modules. The progress callback is a no-op.
            detectedDevices = new DetectDevicesService(_deviceTargetRepo).DetectStartingFromMainDevice(_view.Device, _ => { }).ToList();
        }
        catch
        {
            // On a detection failure the cursor is reset, polling is resumed and the original
            // exception is rethrown. The finally block resets the cursor again on both paths.
            Cursor.Current = Cursors.Default;
            await _pollDeviceService.StartPollingDevices();
            throw;
        }
        finally
        {
            Cursor.Current = Cursors.Default;
        }
            
        // Only detected units whose calibration type is not None are offered for selection, listed
        // by name.
        var caliratingDevices = detectedDevices.Where(item => item.Description.TypeCalibration != TypeCalibration.None).Select(item => item.Description.Name).ToList();
        if (!caliratingDevices.Any())
        {
            ShowMessage(Resources.CalibrationNotSupportedForCurrentDeviceWithModules, MessageBoxButtons.OK, JalmenexSystemImages.Exclamation);
            await _pollDeviceService.StartPollingDevices();
            return;
        }
            
        using (var view = new SelectDeviceCalibrationView(caliratingDevices))
        {
            if (view.ShowDialog(_view.Window) != DialogResult.OK)
            {
                await _pollDeviceService.StartPollingDevices();
                return;
            }
                
            (_, device, connectedDescription) =
                detectedDevices.First(d => d.Description.Name.Equals(view.SelectedItem));
        }
            
        // The programming flag stays set from here until polling has resumed at the end of the
        // finally block.
        _isProgramming = true;
        try
        {
            device.TryOpenPort();
                    
            // Exceptions from page creation or from the wizard still run the finally block below
            // before they propagate.
            IWizardPage pageSelect = CreateCalibrationEntryPage(connectedDescription, (Device)device);
                    
            using var form = new WizardForm(pageSelect, connectedDescription);
            form.ShowDialog(_view.Window);
        }
        finally
        {
            // The port is opened again before logic is re-enabled, because the wizard may have
            // left it closed.
            device.TryOpenPort();

            try
            {
                // По окончании работы мастера калибровки, независимо от варианта закрытия,
                // логика по входам/выходам должна быть включена.
                await Task.Run(() => device.EnableLogic(connectedDescription));
            }
            catch (Exception exc)
            {
                // A failure to re-enable logic is only shown to the user and is not rethrown, so
                // polling still restarts.
                MessageBoxEx.Show(
                    exc.Message,
                    Brand.Current.AppTitle,
                    MessageBoxButtons.OK,
                    JalmenexSystemImages.Error,
                    _view.Window);
            }
                
            // A fixed 4-second pause before polling resumes.
            await Task.Delay(4000);
            await _pollDeviceService.StartPollingDevices();
            _isProgramming = false;
        }
    }

    public IEnumerable<T> GetDeviceOptions<T>() =>
        _projectSettingsModelRepo.GetAll().GetAllModelInfos().OfType<T>();
            
    internal IDictionary<int, List<IModbusDevice>> GetDevicesSortedBySlotNumber()
    {
        // Groups the project's Modbus devices by slot. Devices in the same slot keep their
        // enumeration order, e.g. slots 0, 1, 1 give {0: [a], 1: [b, c]}.
        var devices = _projectSettingsModelRepo.GetAll().GetAllModelInfos().OfType<IModbusDevice>();

        var items = new Dictionary<int, List<IModbusDevice>>();

        foreach (var device in devices)
        {
            var slotNumber = device.GetSlotNumber();

            if (items.TryGetValue(slotNumber, out var list))
            {
                list.Add(device);
            }
            else
            {
                items[slotNumber] = new List<IModbusDevice> { device };
            }
        }

        return items;
    }

    /// <summary>
    /// Keeps the command's check mark in step with whether the panel is visible.
    /// </summary>
    internal void OnStatePanel(NCommand command, Control panel) =>
        command.Checked = panel.Visible;

    internal void OnShowPanel(NCommand command, NDockingPanel panel)
    {
        // Toggles the check mark first, then shows or closes the panel to match the new state.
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

    internal void ShowDockingPanel(NDockingPanel panel)
    {
        // The dock and float changes are wrapped in a batch operation so the dock manager applies
        // them together.
        _view.DockManager.StartBatchOperation();

        // The panel is docked on the right of the root zone and then floated, which gives it a
        // floating top-level window.
        panel.PerformDock(_view.DockManager.RootContainer.RootZone, DockStyle.Right);
        panel.Float();

        if (panel.TopLevelControl is { } window)
        {
            // Centers by size difference, e.g. main window 1200x800 and panel window 400x300 give
            // location (400, 250).
            window.Location = new Point(
                (_view.Window.Width - window.Width) / 2,
                (_view.Window.Height - window.Height) / 2);
        }

        _view.DockManager.EndBatchOperation();
    }
        
    public void DisposeVisualizationModule()
    {
        if (_moduleVisualization == null)
        {
            return;
        }

        (_moduleVisualization as IDisposable)?.Dispose();
        _moduleVisualization = null;
    }

    public IModuleVisualization LoadVisualizationModule(string fileName, string nameClass)
    {
        // A loaded module is reused when its full type name matches nameClass, ignoring case.
        // Otherwise a new module is loaded and cached in its place.
        if (_moduleVisualization != null
            && string.Equals(
                _moduleVisualization.GetType().FullName, 
                nameClass,
                StringComparison.OrdinalIgnoreCase))
        {
            return _moduleVisualization;
        }

        return _moduleVisualization = _visualizationModuleLoader.LoadVisualizationModule(fileName, nameClass, this);
    }

    public void StoreToDevice(ProgrammingPresenter programmingPresenter)
    {
        // The flag is cleared in finally, so an error reported by ThrowIfHasException after the
        // dialog closes still resets it.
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

    public void SetModifiedProject()
    {
        // Throws when there is no project document. IsModified is set only when it is not already
        // set.
        var document = _view.GetProjectDocument() ?? throw new InvalidOperationException();

        if (!document.IsModified)
        {
            document.IsModified = true;
        }
    }

    public void RemoveAllMacroTemplates() => _view.LibraryPresenter.ClearMacroCollection();

    internal DeviceDescription SelectDevice() =>
        _selectDeviceService.AmongAllDevices(_view.ConnectedDescription);

    public static IDocumentContainer GetMainView(NUIDocument document) =>
        (document?.Client as IViewPanel)?.GetMainView();

    private static IProgrammingController CreateProgrammingController(IDeviceCommunication deviceCommunication) =>
        new ProgrammingDeviceController(deviceCommunication);

    internal async Task<bool> WriteFirmwareToConnectedDeviceAsync(Device device, DeviceDescription connectedDevice)
    {
        // Passes isMainDevice as true, so the firmware repository is created for a main device.
        var updateFirmwareService =
            CreateUpdateDeviceFirmwareService(
                device,
                connectedDevice,
                new DefaultErrorStreamOut(_view.Window),
                isMainDevice: true,
                isWritingProgram: false);

        // Containers-v2 devices go through the Cs2 update path; all others use the classic one.
        if (new DeviceContainersVer2Specification().IsSatisfied(connectedDevice))
        {
            return await updateFirmwareService.UpdateConnectedCs2Device(connectedDevice, _showProgrammingViewService, device);
        }
        else
        {
            return await updateFirmwareService.UpdateConnectedDevice(connectedDevice, _showProgrammingViewService, device);
        }
    }
        
    // ReSharper disable once TooManyDeclarations
    internal async Task<bool> WriteFirmwareToDeadDevice(Device mainDevice, DeviceDescription connectedDescription)
    {
        // Used when the device cannot be identified: the user picks the device and firmware
        // through the selection service.
        var selectFirmwareService =
            new SelectDeviceFirmwareService(
                new FirmwareFileRepository(
                    new DeviceDescriptionFileRepository(),
                    _packagePathProvider),
                _deviceTargetRepo,
                _showSelectFirmwareForm);

        var selectedDeviceData =
            selectFirmwareService.SelectBy(
                connectedDescription,
                _mapVersions,
                mainDevice);

        // A null selection means nothing was chosen, so the method reports false without writing.
        if (selectedDeviceData == null)
        {
            return false;
        }

        bool isContainersV2 = new DeviceContainersVer2Specification().IsSatisfied(selectedDeviceData.DeviceDescription);
        
        // isContainersV2 is passed in the isMainDevice position, so it also decides how the
        // firmware repository is created.
        var updateFirmwareService =
            CreateUpdateDeviceFirmwareService(
                selectedDeviceData.Device,
                selectedDeviceData.DeviceDescription,
                new DefaultErrorStreamOut(_view.Window),
                isContainersV2,
                false);

        // The switch arms are tested top to bottom. A Device goes to the Cs2 call only when it
        // meets the containers-v2 specification. Any other device type throws
        // InvalidOperationException.
        return selectedDeviceData.Device switch
        {
            Device when isContainersV2 => await updateFirmwareService.UpdateSelectedCs2Device(selectedDeviceData.DeviceDescription, _showProgrammingViewService, selectedDeviceData.Device),
            Device => await updateFirmwareService.UpdateSelectedDevice(selectedDeviceData.DeviceDescription, _showProgrammingViewService),
            ProgramRelayFBD.InfrastructureLayer.Details.ContainersVer2.PrmDevice => await updateFirmwareService.UpdateSelectedPrmDevice(selectedDeviceData.DeviceDescription, _showProgrammingViewService, selectedDeviceData.Device),
            _ => throw new InvalidOperationException()
        };
    }

    internal DevicesConfiguration CreateDevicesConfiguration()
    {
        // Module descriptions are keyed by upper-case Dev. Two descriptions with the same key make
        // ToDictionary throw ArgumentException.
        var deviceModuleDictionary = 
            GetAllModuleDescriptions().ToDictionary(item => item.Dev.ToUpperInvariant());

        var programModules =
            _projectSettingsModelRepo.GetDeviceExtensionModels()
                .Select(item =>
                {
                    // A project module with no matching description throws
                    // ProgrammableRelayException naming that module. The Select is lazy, so this
                    // is raised when the sequence is enumerated.
                    if (!deviceModuleDictionary.TryGetValue(item.HardwareDev.ToUpper(CultureInfo.InvariantCulture), out var deviceDescription))
                    {
                        throw new ProgrammableRelayException(
                            string.Format(
                                Resources.DeviceNotSupported,
                                item.Name));
                    }

                    // Each module gets a cloned description, and its project slot number is
                    // shifted by one, e.g. SlotNumber 0 becomes 1.
                    return
                        CreateConfigurationItem(
                            deviceDescription.Clone(),
                            item.SlotNumber +
                            1);    // В эту коллекцию помещаются только слоты расширения со сдвигом. Основной слот равен 0.
                });
            
        // The main device's cloned description is always first, at slot 0, followed by the
        // modules.
        return new DevicesConfiguration(
            new[] { CreateConfigurationItem(_currentDeviceDescription.Clone(), 0) }.Concat(programModules));
    }

    private ConfigurationItem CreateConfigurationItem(DeviceDescription deviceDescription, uint slotNumber)
    {
        // Only the firmware version is loaded. When none is found, ProgrammableRelayException is
        // thrown instead of returning an item without a version.
        var firmware = CreateFirmwareRepository(deviceDescription.DeviceFamily, true).LoadVersionOnlyByDeviceDescription(deviceDescription) ??
                       throw new ProgrammableRelayException(Resources.String34);

        return new ConfigurationItem(deviceDescription, firmware.ToString()!) { SlotNumber = slotNumber };
    }

    internal Task<bool> WriteUserProgramAsync(
        DeviceDescription deviceDescription,
        BaseCompiler compiler,
        IBuildEnvironment buildEnvironment,
        IProgrammingController programmingController,
        IProgrammingView programmingView,
        IMessageStreamOut errorStreamOut) =>
        buildEnvironment.WriteUserProgram(
            compiler,
            programmingController,
            programmingView,
            deviceDescription,
            compiler.GetConfigurationParameters(),
            errorStreamOut);

    internal async Task WriteProgram(ProgramRelayFBD.ApplicationLayer.IMessageAdapter messageStreamOut)
    {
        // When the device accepts a protection key and the project has a key file, the user must
        // confirm overwriting the key. Answering No aborts before anything is compiled or written.
        if (_currentDeviceDescription.CanSetKey &&
            HasProjectProgramKeyFile() &&
            MessageBoxEx.Show(
                Resources.WouldLikeRewriteProtectionKey,
                Brand.Current.AppTitle,
                MessageBoxButtons.YesNo,
                JalmenexSystemImages.Information,
                _view.Window) == DialogResult.No)
        {
            return;
        }

        using var tokenSource = new CancellationTokenSource();

        try
        {
            // A compile-and-store task still running from an earlier call is cancelled before this
            // one starts. The token source is disposed when this method returns.
            await _compilationTaskLauncher.CancelPreviousTaskAndRunNext(
                () => StoreProgramToDeviceAsync(
                    messageStreamOut,
                    CreateProgrammingController(new DeviceCommunication(_view.Device, _currentDeviceDescription)),
                    token: tokenSource.Token),
                tokenSource).WithAggregatedExceptions();
        }
        catch (AggregateException exc)
        {
            // The flattened base exception is reported through the message adapter and not
            // rethrown.
            var baseException = exc.Flatten().GetBaseException();
            if (baseException is FirmwareVersionContainsAsteriskException or CompilerException)
            {
                // Firmware versions containing an asterisk and compiler errors are reported by
                // their message only. Any other exception is passed as a whole.
                messageStreamOut.WriteMessage(baseException.Message);
            }
            else
            {
                messageStreamOut.WriteMessage(baseException);
            }
        }
    }

    // ReSharper disable once TooManyDependencies
    private UpdateDeviceFirmwareService CreateUpdateDeviceFirmwareService(
        IDevice device,
        DeviceDescription deviceDescription,
        IMessageStreamOut messageStreamOut,
        bool isMainDevice, 
        bool isWritingProgram)
    {
        // Puts together the firmware repository, the firmware writer, the device system-file
        // writer (which sends files over SCP after a password check) and a wait-for-device service
        // into one update service.
        var firmwareRepository = CreateFirmwareRepository(deviceDescription.DeviceFamily, isMainDevice);

        var writeFirmwareService = CreateWriteFirmwareService(device, deviceDescription, isWritingProgram);

        var deviceSystemFilesService =
            new ProgramRelayFBD.ApplicationLayer.ContainersVer2.DeviceSystemFiles.WriteDeviceSystemFilesService(
                device,
                new DeviceSystemFileRepository(_readDevicePacketFile, _packagePathProvider),
                CreateCheckDevicePasswordService(),
                new WriteFileByScpService(
                    deviceDescription,
                    _scpConnection),
                deviceDescription);

        return new UpdateDeviceFirmwareService(
            firmwareRepository,
            writeFirmwareService,
            messageStreamOut,
            deviceSystemFilesService,
            _view.Window,
            new WaitForDeviceService(
                device, 
                _taskDelayService));
    }
}
