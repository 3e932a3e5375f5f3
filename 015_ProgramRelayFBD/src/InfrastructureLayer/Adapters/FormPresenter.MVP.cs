/*
 * Writes the user program to a relay and its attached modules, and wires domain-event handlers
 * that compile ST functions and function blocks during a build or a simulation.
 * StoreProgramWithFirmwareUpdateToDeviceAsync first saves every open document except the project.
 * It then steps through the configured devices with a switching service, checking each device's
 * connection and identity and running a firmware update on it, and always switches back to the
 * head device afterwards. Only then does it register the compile handlers for the length of the
 * write and call WriteUserProgramAsync. Event registrations are returned as removers joined with
 * Union, and disposing the combined remover unregisters all of them. Firmware update services are
 * put together by BuildUpdateService from a firmware writer, a system-file writer, a firmware
 * repository and a wait-for-device service.
 */
using DomainTemplates;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2.DeviceSystemFiles;
using ProgramRelayFBD.ApplicationLayer.Interfaces;
using ProgramRelayFBD.ApplicationLayer.Macros;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.ApplicationLayer.Series200;
using ProgramRelayFBD.ApplicationLayer.Simulation;
using ProgramRelayFBD.ApplicationLayer.ST;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Events;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Specifications;
using ProgramRelayFBD.DomainLayer.Events;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.DomainLayer.Macroes;
using ProgramRelayFBD.DomainLayer.Project;
using ProgramRelayFBD.DomainLayer.ST;
using ProgramRelayFBD.DomainLayer.ST.Events;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2;
using ProgramRelayFBD.InfrastructureLayer.Adapters.DeviceDiscovery;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ST;
using ProgramRelayFBD.Macroes;
using ProgramRelayFBD.Properties;
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using ProgramRelayFBD.Behaviors;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters;

public sealed partial class FormPresenter :
    MVP.BasePresenter<IFormView>,
    IConfigurationParameters,
    IPipeCommands,
    INotifyPropertyChanged,
    ISelectVariableService,
    IProjectSettingsFacade,
    IDeviceDescriptor,
    INetworkDevicesInfo,
    IProjectModifier,
    IShowingMessage,
    IMacroesLoader,
    IMainPresenter,
    ISchemeDocumentCollection,
    ISimulationController,
    IElementEditorPresenter,
    DomainTemplates.IDomainEventHandler<DeviceTargetWasDeployedEvent>,
    ILoadVisualizationModuleService
{
    /// <summary>
    /// Stops without writing when the active document is a macro, when the main device does not
    /// answer, or when any device's update returns false. Throws when no view is active or when a
    /// device reports a different identifier than its configuration. successCallback runs only when
    /// WriteUserProgramAsync reports success.
    /// </summary>
    private async Task StoreProgramWithFirmwareUpdateToDeviceAsync(IMessageStreamOut messageStreamOut, IProgrammingController programmingController, Action successCallback = null)
    {
        var view = _view.GetActiveView() ?? throw new ArgumentException(Resources.ActiveViewNotDefined);

        // A macro cannot be written to a device, so the user gets a message and nothing else
        // happens.
        if (view.Document is Macro)
        {
            messageStreamOut.WriteMessage(Resources.String31);
            return;
        }

        ((System.Windows.Forms.Control)view).Focus();

        // The MacroTemplateStoredEvent handler is registered only while the documents are being
        // saved. The using block unregisters it as soon as saving finishes, whether saving
        // succeeds or throws.
        using (DomainEvents.RegisterAsyncHandler<MacroTemplateStoredEvent>(new MacroTemplateStoredEventHandler(_view.LibraryPresenter, _drawingDocumentRepo).Handle))
        {
            await _serializationPresenter.SaveAllDocumentsButProject(messageStreamOut).WithAggregatedExceptions();
        }

        {
            var project = this._view.GetProjectDocument();
            var compilerFactory = project.CompilerFactory;
            var devicesConfiguration = CreateDevicesConfiguration();
            var deviceDescription = devicesConfiguration.GetMainDeviceConfiguration().DeviceDescription;
            var buildEnvironment = CreateBuildEnvironment();
            var device = _view.Device;

            // The switching service is detected from the main device's description and decides
            // which devices the loop below visits.
            var switchingService = device.DetectSwitchingDeviceService(deviceDescription);

            try
            {
                foreach (var (configuration, targetDevice, isMainDevice) in  switchingService.SwitchToEachDevice(devicesConfiguration))
                {
                    var deviceDescriptionForUpdate = configuration.DeviceDescription;
                    var devParameter = targetDevice.Dev;

                    // The connection test passes CancellationToken.None, so it cannot be cancelled
                    // from here.
                    var deviceIsConnect = await targetDevice.TestConnectionAsync(CancellationToken.None);

                    // A main device that does not answer ends the whole operation. The finally
                    // block still switches back to the head device.
                    if (!deviceIsConnect && isMainDevice)
                    {
                        return;
                    }
                    // A module that does not answer is skipped, and the loop moves on to the next
                    // device.
                    if (deviceIsConnect || isMainDevice)
                    {
                        // The configured and reported identifiers are compared case-insensitively,
                        // so "abc" and "ABC" count as the same device.
                        if (!string.Equals(deviceDescriptionForUpdate.Dev, devParameter.Value, StringComparison.OrdinalIgnoreCase))
                        {
                            throw new InvalidOperationException(String.Format(Resources.DevicesAreNotTheSame, deviceDescriptionForUpdate.Dev, devParameter.Value));
                        }

                        var updateService = CreateUpdateDeviceFirmwareService(targetDevice, deviceDescriptionForUpdate, messageStreamOut, isMainDevice, true);

                        var resultOfUpdateProgramService = false;

                        // There are four cases. For a second-container-version device, the main
                        // device uses UpdateCs2DeviceWhenWriteUserProgram. For any other device,
                        // the main device uses UpdateWhenWriteUserProgram. In both cases a module
                        // uses UpdatePrmDevice.
                        if (new DeviceContainersVer2Specification().IsSatisfied(deviceDescriptionForUpdate))
                        {
                            if (isMainDevice)
                            {
                                resultOfUpdateProgramService =
                                    await updateService.UpdateCs2DeviceWhenWriteUserProgram(targetDevice, deviceDescriptionForUpdate,
                                        _showProgrammingViewService);
                            }
                            else
                            {
                                resultOfUpdateProgramService =
                                    await updateService.UpdatePrmDevice(deviceDescriptionForUpdate,
                                        _showProgrammingViewService, targetDevice);
                            }
                        }
                        else if (isMainDevice)
                        {
                            resultOfUpdateProgramService =
                                await updateService.UpdateWhenWriteUserProgram(targetDevice, deviceDescriptionForUpdate,
                                    _showProgrammingViewService);
                        }
                        else
                        {
                            resultOfUpdateProgramService =
                                await updateService.UpdatePrmDevice(deviceDescriptionForUpdate,
                                    _showProgrammingViewService, targetDevice);
                        }

                        // A false result from any device's update cancels the program write for
                        // all devices, including those not yet visited.
                        if (!resultOfUpdateProgramService)
                        {
                            return;
                        }
                    }
                }
            }
            finally
            {
                // Runs even after an early return or an exception, so the communication path is
                // always left on the head device.
                switchingService.SwitchToHeadDevice();
            }

            // The cancellation source is handed to the programming form and both are disposed when
            // the method ends.
            using var cancellation = new CancellationTokenSource();
            using var programmingView = new ProgrammingForm(cancellation);

            // A fresh repository for each write, shared by the two ST building handlers and by the
            // compile handler registered in StartToAnalizeStComponents.
            var compiledFunctionRepo = new CompiledProgramNetworkRepository();
            var stFunctionBuildingEventHandler = new StFunctionBuildingStartedEventHandler(_stFunctionRepo, compiledFunctionRepo);
            var stFunctionBlockBuildingEventHandler = new StFunctionBlockBuildingStartedEventHandler(_stFunctionBlockRepo, compiledFunctionRepo, _standardFunctionBlockRepo);
            // The memory-size and compilation-completed handlers are registered even when the
            // device does not support ST. StartToAnalizeStComponents adds the ST handlers only
            // when it does. Disposing registrationRemover removes all of them at the end of the
            // method.
            using var registrationRemover = StartToAnalizeStComponents(stFunctionBuildingEventHandler, stFunctionBlockBuildingEventHandler, compiledFunctionRepo,
                        DomainEvents.RegisterHandler<MemorySizeUsedChangedEvent>(new MemorySizeUsedEventHandler(_statusPanelIndicatorsPresenter).Handle)
                            .Union(DomainEvents.RegisterAsyncHandler<CompilationCompletedEvent>(HandleCompilationCompletedEvent)));

            deviceDescription = devicesConfiguration.GetMainDeviceConfiguration().DeviceDescription;

            // The compiler is built for the project's first view. The "as" cast yields null when
            // that view is not a DrawingView.
            if (await WriteUserProgramAsync(deviceDescription, compilerFactory.CreateCompiler(project.Views[0] as DrawingView, deviceDescription, true), buildEnvironment, programmingController, programmingView, messageStreamOut))
            {
                successCallback?.Invoke();
            }
        }
    }

    /// <summary>
    /// Used for simulation: the function and function-block building events go to the simulator
    /// instead of the analysis handlers. All three handlers are always registered, with no check of
    /// ST support. One repository is shared by the three handlers.
    /// </summary>
    private DomainEvents.DomainEventRegistrationRemover StartToSimulateStComponents()
    {
        var compiledProgramNetworkRepo = new CompiledProgramNetworkRepository();
        CompileProgramService compileAllFunctions = new(_stContextProcessor);

        return DomainEvents.RegisterHandler<FunctionBuildingStartedEvent>(ev => _stComponentSimulator.InitializeFunctionElement(ev.Element, ev.Program, compiledProgramNetworkRepo))
            .Union(DomainEvents.RegisterHandler<FunctionBlockBuildingStartedEvent>(ev => _stComponentSimulator.InitializeFunctionBlockElement(ev.Element, ev.Program, compiledProgramNetworkRepo)))
            .Union(DomainEvents.RegisterAsyncHandler<CompilationStartedEvent>(ev =>
                HandleCompilationStartedEvent(ev, compileAllFunctions, compiledProgramNetworkRepo)
            ));
    }

    /// <summary>
    /// Extends the caller's remover rather than creating a new one. When the current device does
    /// not support ST, the remover comes back unchanged. Otherwise three handlers are added, and
    /// they are removed together with the caller's when it is disposed.
    /// </summary>
    private DomainEvents.DomainEventRegistrationRemover StartToAnalizeStComponents(DomainTemplates.IDomainEventHandler<FunctionBuildingStartedEvent> stFunctionBuildingEventHandler, DomainTemplates.IDomainEventHandler<FunctionBlockBuildingStartedEvent> stFunctionBlockBuildingEventHandler, ICompiledProgramNetworkRepository compiledFunctionRepo, DomainEvents.DomainEventRegistrationRemover registrationRemover)
    {
        if (!StSupportedSpecification.Instance.IsSatisfied(_currentDeviceDescription))
        {
            return registrationRemover;
        }

        CompileProgramService compileAllFunctions = new(_stContextProcessor);

        return registrationRemover
            .Union(DomainEvents.RegisterHandler<FunctionBuildingStartedEvent>(stFunctionBuildingEventHandler.Handle))
            .Union(DomainEvents.RegisterHandler<FunctionBlockBuildingStartedEvent>(stFunctionBlockBuildingEventHandler.Handle))
            .Union(DomainEvents.RegisterAsyncHandler<CompilationStartedEvent>(ev => 
                HandleCompilationStartedEvent(ev, compileAllFunctions, compiledFunctionRepo)
            ));
    }

    /// <summary>
    /// Compile runs synchronously and an already-completed task is returned. Because the method is
    /// not async, an exception from Compile is thrown directly to the event dispatcher instead of
    /// being stored in the returned task.
    /// </summary>
    private static Task HandleCompilationStartedEvent(CompilationStartedEvent ev, CompileProgramService compileProgramService, ICompiledProgramNetworkRepository compiledFunctionRepo)
    {
        compileProgramService.Compile(ev.LogicGenerator, compiledFunctionRepo);
        return Task.CompletedTask;
    }

    /// <summary>
    /// Does nothing when no panel is registered under "Usages". Otherwise the panel is closed,
    /// removed from the dock manager, and only then disposed.
    /// </summary>
    private void UnregisterUsagesPanel()
    {
        var panel = _view.DockManager.GetPanelByKey("Usages");
        if (panel != null)
        {
            panel.Close();
            _view.DockManager.UnregisterDockPanel(panel);
            panel.Dispose();
        }
    }

    /// <summary>
    /// Only whether connectedDescription is null matters here. When it is not null, the regular
    /// writer is created with isWritingProgram false. When it is null, the default writer is chosen
    /// by isCs2.
    /// </summary>
    private UpdateDeviceFirmwareService BuildUpdateService(IDevice device, DeviceDescription deviceDescription, DeviceDescription connectedDescription, bool isCs2, bool isMainDevice)
    {
        IWriteFirmwareService writeFirmwareService =
            connectedDescription != null
                ? CreateWriteFirmwareService(device, deviceDescription, false)
                : CreateDefaultWriteFirmwareService(isCs2, device, deviceDescription);

        // The system-file writer reads files through the packet and target path providers and
        // checks the device password before writing.
        var deviceSystemFilesService = new WriteDeviceSystemFilesService(device,
            new DeviceSystemFileRepository(_readDevicePacketFile, _packagePathProvider, _targetPathProvider), CreateCheckDevicePasswordService());

        // The firmware repository depends on the device family and on whether this is the main
        // device. Errors go to a stream bound to the main window.
        var updateService = new UpdateDeviceFirmwareService(
            CreateFirmwareRepository(deviceDescription.DeviceFamily, isMainDevice),
            writeFirmwareService,
            new DefaultErrorStreamOut(_view.Window),
            deviceSystemFilesService,
            _view.Window,
            new WaitForDeviceService(device,
                _taskDelayService));
        return updateService;
    }

    private DefaultWriteFirmwareService CreateDefaultWriteFirmwareService(bool isCs2, IDevice device, DeviceDescription deviceDescription)
    {
        var programmingController = CreateProgrammingController(new DeviceCommunication(device, deviceDescription));

        // isCs2 selects the second-container-version firmware version reader. Otherwise the
        // general reader is used.
        IReadDeviceFirmwareVersionService readDeviceFirmwareVersionService = isCs2 ? new ApplicationLayer.ContainersVer2.ReadDeviceFirmwareVersionService() :
            new ReadDeviceFirmwareVersionService();

        var writeFirmwareService = new DefaultWriteFirmwareService(programmingController, this, this,
            GetFirmwarePromptMessage(deviceDescription, false), readDeviceFirmwareVersionService);
        return writeFirmwareService;
    }

    /// <summary>
    /// Devices of the second container version that come in a packet (their family names its
    /// folder) take their firmware from it; the others, and the modules that the program itself
    /// describes, from the version map of the program.
    /// </summary>
    private IFirmwareRepository CreateFirmwareRepository(DeviceFamily deviceFamily, bool isMainDevice)
    {
        return isMainDevice && deviceFamily is Jalmenex.ProgrammableRelay.ContainersVer2.ContainersVer2System { BaseDirectory: not null }
            ? new FirmwareFileRepository(new DeviceDescriptionFileRepository(), _packagePathProvider, _targetPathProvider)
            : new Details.FirmwareBrandRepository(_mapVersions);
    }

    private IWriteFirmwareService CreateWriteFirmwareService(IDevice device, DeviceDescription deviceDescription, bool isWritingProgram)
    {
        // Devices that do not meet the second-container-version specification get the default
        // writer with the general version reader.
        if (!new DeviceContainersVer2Specification().IsSatisfied(deviceDescription))
        {
            return new DefaultWriteFirmwareService(CreateProgrammingController(new DeviceCommunication(device, deviceDescription)), this, this,
                GetFirmwarePromptMessage(deviceDescription, isWritingProgram), new ReadDeviceFirmwareVersionService());
        }

        // Second-container-version devices get a writer that can send files over Modbus or SCP and
        // waits for the device between steps. The version reader is chosen by whether the device
        // is the concrete Device type, not by isCs2.
        return new ApplicationLayer.ContainersVer2.Firmwares.WriteDeviceFirmwareService(device, deviceDescription, _taskDelayService,
            new WaitForDeviceService(device, _taskDelayService), new ApplicationLayer.ContainersVer2.WriteFileByModbusService(deviceDescription),
            new ApplicationLayer.ContainersVer2.WriteFileByScpService(deviceDescription, _scpConnection), _view.Window, this,
            GetFirmwarePromptMessage(deviceDescription, isWritingProgram),
            device is Device ? new ApplicationLayer.ContainersVer2.ReadDeviceFirmwareVersionService() : new ReadDeviceFirmwareVersionService(),
            CreateCheckDevicePasswordService());
    }

    /// <summary>
    /// Before a program is written, the update is offered because the device runs another
    /// version than the program needs.
    /// </summary>
    private static string GetFirmwarePromptMessage(DeviceDescription deviceDescription, bool isWritingProgram)
    {
        return isWritingProgram ? Resources.UpdateFirmwarePromptMessage : Resources.String253;
    }

    /// <summary>
    /// The device that the user selected does not answer, so the default writer of the device
    /// family is used; a module answers through the relay in its slot, so it takes the regular
    /// writer, as when a program is written.
    /// </summary>
    private UpdateDeviceFirmwareService CreateUpdateDeviceFirmwareService(bool isCs2, bool isMainDevice, ApplicationLayer.BoundaryDataObjects.DeviceDescriptionData selectedDeviceData)
    {
        // For the main device, null is passed as the connected description, so BuildUpdateService
        // takes the default writer selected by isCs2. For a module, its own description is passed,
        // which selects the regular writer with isWritingProgram false.
        return BuildUpdateService(selectedDeviceData.Device, selectedDeviceData.DeviceDescription, isMainDevice ? null : selectedDeviceData.DeviceDescription, isCs2, isMainDevice);
    }
}
