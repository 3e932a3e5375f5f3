/*
 * Saves the open documents, brings every configured device's firmware up to date, then compiles
 * the scheme and writes the user program to the main device. Domain-event handlers are attached
 * only for the length of each step. Two helpers connect ST function and function-block build
 * events, plus the compilation-started event, to a shared compiled-program repository. One of them
 * feeds the simulator and the other feeds analysis during a device write. Both return a
 * registration remover that the caller must dispose to detach the handlers. A last helper removes
 * the docked panel keyed Usages if one exists.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.IO.Pipes;
using System.IO.Ports;
using System.Linq;
using System.Net.Sockets;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Xml.XPath;
using CommandProcessor;
using DomainTemplates;
using MVP;
using Nevron.Diagram;
using Nevron.UI.WinForm.Controls;
using Nevron.UI.WinForm.Docking;
using Jalmenex.ContentUpdater.Services;
using Jalmenex.DeviceContainersVer2;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.MessageBox;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.XmlSchemas.ContentVideo;
using JalmenexHelpers;
using JalmenexHelpers.Interfaces;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2.Licensing;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2.Master;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2.MasterOpc;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2.Metrika;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2.Model;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2.ObjectFactory;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2.Opc;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2.PowerTools;
using ProgramRelayFBD.ApplicationLayer.DeviceSettings;
using ProgramRelayFBD.ApplicationLayer.FblLoader;
using ProgramRelayFBD.ApplicationLayer.HelpPage;
using ProgramRelayFBD.ApplicationLayer.Interfaces;
using ProgramRelayFBD.ApplicationLayer.IOMapping;
using ProgramRelayFBD.ApplicationLayer.Library;
using ProgramRelayFBD.ApplicationLayer.Macros;
using ProgramRelayFBD.ApplicationLayer.MasterSettingsLoader;
using ProgramRelayFBD.ApplicationLayer.Modbus;
using ProgramRelayFBD.ApplicationLayer.Modbus.Abstractions;
using ProgramRelayFBD.ApplicationLayer.ModbusCompareForm;
using ProgramRelayFBD.ApplicationLayer.ModbusSettings;
using ProgramRelayFBD.ApplicationLayer.JalmenexProtocolVariables;
using ProgramRelayFBD.ApplicationLayer.Project;
using ProgramRelayFBD.ApplicationLayer.Project.ProjectSettingsDialog;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.ApplicationLayer.Series200;
using ProgramRelayFBD.ApplicationLayer.Series205Wizards;
using ProgramRelayFBD.ApplicationLayer.Simulation;
using ProgramRelayFBD.ApplicationLayer.ST;
using ProgramRelayFBD.ApplicationLayer.ST.Simulation;
using ProgramRelayFBD.ApplicationLayer.ValueObjects;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.CommandProcessor.Commands.Modbus;
using ProgramRelayFBD.DomainLayer.CommandProcessor.Commands.Network;
using ProgramRelayFBD.DomainLayer.CommandProcessor.Commands.Project.DeleteComponent;
using ProgramRelayFBD.DomainLayer.CommandProcessor.Commands.ST;
using ProgramRelayFBD.DomainLayer.Component;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Events;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Specifications;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Updater;
using ProgramRelayFBD.DomainLayer.Events;
using ProgramRelayFBD.DomainLayer.Exceptions;
using ProgramRelayFBD.DomainLayer.Helper;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.DomainLayer.Macroes;
using ProgramRelayFBD.DomainLayer.Network;
using ProgramRelayFBD.DomainLayer.Newtonsoft;
using ProgramRelayFBD.DomainLayer.Project;
using ProgramRelayFBD.DomainLayer.Project.Debug;
using ProgramRelayFBD.DomainLayer.ST;
using ProgramRelayFBD.DomainLayer.ST.Events;
using ProgramRelayFBD.DomainLayer.ST.Specification;
using ProgramRelayFBD.DomainLayer.ValueObjects;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ConditionalTextCharacterStyle;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2;
using ProgramRelayFBD.InfrastructureLayer.Adapters.DeviceDiscovery;
using ProgramRelayFBD.InfrastructureLayer.Adapters.DeviceSettings;
using ProgramRelayFBD.InfrastructureLayer.Adapters.General;
using ProgramRelayFBD.InfrastructureLayer.Adapters.General.ExceptionHandlers;
using ProgramRelayFBD.InfrastructureLayer.Adapters.General.Influx;
using ProgramRelayFBD.InfrastructureLayer.Adapters.HelpPage;
using ProgramRelayFBD.InfrastructureLayer.Adapters.IOMapping;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Modbus;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Modbus.MasterSettings;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ModbusCompareForm;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ModbusSettings;
using ProgramRelayFBD.InfrastructureLayer.Adapters.NetworkConnections;
using ProgramRelayFBD.InfrastructureLayer.Adapters.OpcServer;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ST;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ST.FBALGManager;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ST.Simulation;
using ProgramRelayFBD.InfrastructureLayer.Impl.Modbus;
using ProgramRelayFBD.Macroes;
using ProgramRelayFBD.Macroes.Model;
using ProgramRelayFBD.Model;
using ProgramRelayFBD.Model.GraphicsElement;
using ProgramRelayFBD.Network.Dev;
using ProgramRelayFBD.Properties;
using ProgramRelayFBD.Services.ModbusConfiguration;
using ProgramRelayFBD.Services.ModbusConfiguration.ModbusRs;
using ProgramRelayFBD.Services.ModbusConfiguration.ModbusRtuDispatcher;
using ProgramRelayFBD.Services.ModuleLoader;
using ProgramRelayFBD.Services.PowerTools;
using ProgramRelayFBD.SSHLibrary;
using OpenFileDialog = System.Windows.Forms.OpenFileDialog;
using ProgramRelayFBD.Behaviors;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters;

public sealed partial class FormPresenter : BasePresenter<IFormView>, IConfigurationParameters, IPipeCommands, INotifyPropertyChanged, ISelectVariableService,
    IProjectSettingsFacade, IDeviceDescriptor, INetworkDevicesInfo, IProjectModifier, IShowingMessage, IMacroesLoader, IMainPresenter, ISchemeDocumentCollection,
    ISimulationController, IElementEditorPresenter, IDomainEventHandler<DeviceTargetWasDeployedEvent>, ILoadVisualizationModuleService
{
    /// <summary>
    /// Works in order: it rejects macros, saves the documents, visits each device in the
    /// configuration to check it and update its firmware, and always switches back to the head
    /// device. Only after that does it compile and write the program. Several paths return early
    /// without writing. successCallback runs only when WriteUserProgramAsync reports success.
    /// </summary>
    private async Task StoreProgramWithFirmwareUpdateToDeviceAsync(IMessageStreamOut messageStreamOut, IProgrammingController programmingController,
        Action successCallback = null)
    {
        var container = _view.GetActiveView();

        // This is checked before anything is saved, so a missing active view leaves every document
        // untouched.
        if (container == null) { throw new ArgumentException(Resources.ActiveViewNotDefined); }

        // A macro cannot be written to a device. The method reports this through the message
        // stream and returns before saving anything.
        if (container.Document is Macro)
        {
            messageStreamOut.WriteMessage(Resources.String31);
            return;
        }

        ((Control)container).Focus();

        // The macro-template handler is registered only while the save runs. Disposing the
        // registration at the end of the using block detaches it, so only templates stored by this
        // save reach the library presenter.
        using (DomainEvents.RegisterAsyncHandler<MacroTemplateStoredEvent>(new MacroTemplateStoredEventHandler(_view.LibraryPresenter, _drawingDocumentRepo).Handle))
        {
            await _serializationPresenter.SaveAllDocumentsButProject(messageStreamOut).WithAggregatedExceptions();
        }

        // The project document is read here because the save above skips it. Its compiler factory
        // is needed later for the build.
        var project = _view.GetProjectDocument();

        var compilerFactory = project.CompilerFactory;
        // A single configuration object is built here. The device loop uses it, and so does the
        // later reread of the main device description.
        var devicesConfiguration = this.CreateDevicesConfiguration();
        var description = devicesConfiguration.GetMainDeviceConfiguration().DeviceDescription;
        var buildEnvironment = CreateBuildEnvironment();
        var headDevice = _view.Device;
        // The switching service is chosen from the head device and the main device's description.
        // It decides how the loop moves between devices.
        var switchingService = headDevice.DetectSwitchingDeviceService(description);

        // The finally block returns the connection to the head device on every exit: normal
        // completion, an early return from the loop, or an exception such as a device mismatch.
        try
        {
            foreach (var (configItem, device, isMainDevice) in switchingService.SwitchToEachDevice(devicesConfiguration))
            {
                var deviceDescription = configItem.DeviceDescription;
                var roDevParameter = device.Dev;
                var isConnected = await device.TestConnectionAsync();

                // If the main device is unreachable, the whole write stops with no further message
                // from this method. An unreachable secondary device is only skipped.
                if (!isConnected)
                {
                    if (isMainDevice)
                    {
                        //продолжать просматривать остальные устройства смысла нет, если главного устройства не существует, то зачем?
                        return;
                    }
                    else
                    {
                        continue;
                    }
                }

                // The model from the configuration is compared, ignoring case, with the Dev value
                // read from the device. For example, "ABC" matches "abc". A mismatch throws, which
                // ends the loop and triggers the finally block.
                if (!String.Equals(deviceDescription.Dev, roDevParameter.Value, StringComparison.OrdinalIgnoreCase))
                {
                    throw new InvalidOperationException(String.Format(Resources.DevicesAreNotTheSame, deviceDescription.Dev, roDevParameter.Value));
                }

                //запись новой версии, если нужно
                var updateFirmwareService = this.CreateUpdateDeviceFirmwareService(device, deviceDescription, messageStreamOut, isMainDevice, true);

                // There are three cases. A main device that meets the ContainersVer2 specification
                // gets the Cs2 update. Any other main device gets the regular update. Every
                // non-main device gets the Prm update.
                var updated = isMainDevice
                    ? new DeviceContainersVer2Specification().IsSatisfied(deviceDescription)
                        ? await updateFirmwareService.UpdateCs2DeviceWhenWriteUserProgram(device, deviceDescription, _showProgrammingViewService)
                        : await updateFirmwareService.UpdateWhenWriteUserProgram(device, deviceDescription, _showProgrammingViewService)
                    : await updateFirmwareService.UpdatePrmDevice(deviceDescription, _showProgrammingViewService, device);

                // A false result from any device's update aborts the whole operation. Nothing is
                // compiled or written, and the success callback does not run.
                if (!updated)
                {
                    return;
                }
            }
        }
        finally
        {
            // This also runs after the returns inside the loop, so compilation below always starts
            // with the head device selected.
            switchingService.SwitchToHeadDevice();
        }

        // The same cancellation source goes to the programming form. Both are disposed when the
        // block ends, whether the write succeeds or fails.
        using (CancellationTokenSource cancellation = new CancellationTokenSource())
        {
            using var programmingView = new ProgrammingForm(cancellation);
            // A new repository is created for each write, so networks compiled during this build
            // are kept apart from any earlier run.
            var programNetworkRepo = new CompiledProgramNetworkRepository();
            var fbdEventHandler = new StFunctionBuildingStartedEventHandler(_stFunctionRepo, programNetworkRepo);
            var fbEventHandler = new StFunctionBlockBuildingStartedEventHandler(_stFunctionBlockRepo, programNetworkRepo, _standardFunctionBlockRepo);
            // The memory-size handler and the compilation-completed handler are always registered.
            // The ST build handlers are added only when the device supports ST. One remover
            // detaches all of them when the block ends.
            using var pidIdChangedEventRegistrationRemover = StartToAnalizeStComponents(fbdEventHandler, fbEventHandler, programNetworkRepo,
                DomainEvents.RegisterHandler<MemorySizeUsedChangedEvent>(
                        new MemorySizeUsedEventHandler(_statusPanelIndicatorsPresenter).Handle)
                    .Union(DomainEvents.RegisterAsyncHandler<CompilationCompletedEvent>(HandleCompilationCompletedEvent)));

            // The main device description is read again from the same configuration object after
            // the device loop, instead of reusing the value captured before it.
            description = devicesConfiguration.GetMainDeviceConfiguration().DeviceDescription;

            // The compiler is built for the project's first view, with the working table enabled,
            // using the main device's description.
            if (await WriteUserProgramAsync(description, compilerFactory.CreateCompiler(project.Views[0] as DrawingView, description, useWorkingTable: true),
                     buildEnvironment,
                     programmingController,
                     programmingView,
                     messageStreamOut))
            {
                successCallback?.Invoke();
            }
        }
    }

    /// <summary>
    /// Each call creates its own repository and compile service. Function and function-block build
    /// events then initialise simulator elements against that repository, and the
    /// compilation-started event compiles into the same repository. The combined remover must be
    /// disposed to stop the simulation wiring.
    /// </summary>
    private DomainEvents.DomainEventRegistrationRemover StartToSimulateStComponents()
    {
        var compiledProgramNetworkRepo = new CompiledProgramNetworkRepository();
        var compileAllFunctions = new CompileProgramService(_stContextProcessor);

        return DomainEvents.RegisterHandler<FunctionBuildingStartedEvent>(ev =>
                           {
                               _stComponentSimulator.InitializeFunctionElement(ev.Element, ev.Program, compiledProgramNetworkRepo);
                           })
                          .Union(DomainEvents.RegisterHandler<FunctionBlockBuildingStartedEvent>(
                              ev =>
                              {
                                  _stComponentSimulator.InitializeFunctionBlockElement(ev.Element, ev.Program, compiledProgramNetworkRepo);
                              }))
                          .Union(DomainEvents.RegisterAsyncHandler<CompilationStartedEvent>(ev => HandleCompilationStartedEvent(ev,
                                                 compileAllFunctions,
                                                 compiledProgramNetworkRepo)));
    }

    /// <summary>
    /// When the current device does not support ST, the remover passed in is returned unchanged, so
    /// the caller can still dispose it. Otherwise, three more registrations are joined to it and
    /// share compiledFunctionRepo.
    /// </summary>
    private DomainEvents.DomainEventRegistrationRemover StartToAnalizeStComponents(IDomainEventHandler<FunctionBuildingStartedEvent> stFunctionBuildingEventHandler,
        IDomainEventHandler<FunctionBlockBuildingStartedEvent> stFunctionBlockBuildingEventHandler, ICompiledProgramNetworkRepository compiledFunctionRepo,
        DomainEvents.DomainEventRegistrationRemover registrationRemover)
    {
        if (!StSupportedSpecification.Instance.IsSatisfied(_currentDeviceDescription))
        {
            return registrationRemover;
        }

        // The compile service is created here only after the ST check, so unsupported devices
        // never get one.
        var compileAllFunctions = new CompileProgramService(_stContextProcessor);

        return registrationRemover.Union(DomainEvents.RegisterHandler<FunctionBuildingStartedEvent>(stFunctionBuildingEventHandler.Handle))
                                  .Union(DomainEvents.RegisterHandler<FunctionBlockBuildingStartedEvent>(stFunctionBlockBuildingEventHandler.Handle))
                                  .Union(DomainEvents.RegisterAsyncHandler<CompilationStartedEvent>(ev => HandleCompilationStartedEvent(ev,
                                             compileAllFunctions,
                                             compiledFunctionRepo)));
    }

    /// <summary>
    /// The handler returns a completed task immediately, so raising the event does not wait for
    /// compilation. The compile call is started with the shared repository and its task is not
    /// awaited.
    /// </summary>
    private static Task HandleCompilationStartedEvent(CompilationStartedEvent ev, CompileProgramService compileProgramService,
        ICompiledProgramNetworkRepository compiledFunctionRepo)
    {
        //тут уже никак не обрабатываем результат компиляции
        _ = compileProgramService.Compile(ev.LogicGenerator, compiledFunctionRepo);

        return Task.CompletedTask;
    }

    /// <summary>
    /// Removes the dock panel keyed Usages. If no such panel is registered, it does nothing.
    /// </summary>
    private void UnregisterUsagesPanel()
    {
        var panel = _view.DockManager.GetPanelByKey(@"Usages");
        if (panel == null)
        {
            return;
        }

        // The panel is closed and unregistered before it is disposed, so the dock manager no
        // longer holds it when disposal happens.
        panel.Close();
        _view.DockManager.UnregisterDockPanel(panel);
        panel.Dispose();
    }
}
