/*
 * Bridges the main form's presenter to text pipe commands, document tabs and a few project-wide
 * services. The pipe handlers open, re-save or compile a project file, or point the device at a
 * new serial port, and they report every result or failure as a string through the callback they
 * were given. Open requests for macros and ST functions or function blocks first look for a
 * matching tab and activate it; only when none is found do they load through the serialization
 * presenter or the edit service. AddTabDocument is the single place where a tab is built around a
 * drawing document, and every tab it builds stays subscribed to its document's node-inserted
 * events until the tab is disposed. CloseProject empties the per-project repositories that the
 * rest of the presenter fills, and GetHelpPages caches its lookup table in _helpPages.
 */
using DomainTemplates;
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using Nevron.Dom;
using Nevron.UI.WinForm.Controls;
using Nevron.UI.WinForm.Docking;
using Jalmenex.ContentUpdater;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.MessageBox;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.Interfaces;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.ApplicationLayer.ST;
using ProgramRelayFBD.ApplicationLayer.ST.Exporting;
using ProgramRelayFBD.ApplicationLayer.Simulation;
using ProgramRelayFBD.Containers;
using ProgramRelayFBD.Containers.AddOns.MxProtocol;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Compilers;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Events;
using ProgramRelayFBD.DomainLayer.DeviceConfiguration;
using ProgramRelayFBD.DomainLayer.DeviceConfiguration.Interfaces;
using ProgramRelayFBD.DomainLayer.Events;
using ProgramRelayFBD.DomainLayer.Factories;
using ProgramRelayFBD.DomainLayer.Helper;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.DomainLayer.Project;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.DomainLayer.ST;
using ProgramRelayFBD.DomainLayer.SystemFunctionBlock;
using ProgramRelayFBD.DomainLayer.Variables;
using ProgramRelayFBD.Factories;
using ProgramRelayFBD.Helper;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization.Dependencies;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ST;
using ProgramRelayFBD.InfrastructureLayer.Debuging;
using ProgramRelayFBD.InfrastructureLayer.Debuging.Commands;
using ProgramRelayFBD.InfrastructureLayer.Details;
using ProgramRelayFBD.InfrastructureLayer.Serialization;
using ProgramRelayFBD.InfrastructureLayer.UseCases.AddOn;
using ProgramRelayFBD.InfrastructureLayer.UseCases.Benchmark;
using ProgramRelayFBD.InfrastructureLayer.UseCases.Message;
using ProgramRelayFBD.Macroes;
using ProgramRelayFBD.Properties;
using ProgramRelayFBD.Simulation;
using ProgramRelayFBD.VisualizationService;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Nevron.GraphicsCore;
using ProgramRelayFBD.ApplicationLayer.Simulation.Commands;
using ProgramRelayFBD.Containers.AddOns.BackupHistory;
using ProgramRelayFBD.ExternalLibraries;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization.Variables;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.VariableTable;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Diagnostics;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Diagnostics.DiskLog;
using ProgramRelayFBD.InfrastructureLayer.Debuging.Collectors;
using ProgramRelayFBD.Containers.AddOns.BackupHistory.RestoreUseCase;
using ProgramRelayFBD.InfrastructureLayer.Adapters.AddOns;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ST.Breakpoints;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ST.Breakpoints.Repositories;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ST.Breakpoints.UseCases;
using ProgramRelayFBD.InfrastructureLayer.Debuging.Helpers;
using ProgramRelayFBD.InfrastructureLayer.Debuging.UseCases;
using ProgramRelayFBD.InfrastructureLayer.UseCases.Benchmark.Commands;
using System.Windows.Forms;
using ProgramRelayFBD.ApplicationLayer.Repositories;
using ProgramRelayFBD.ApplicationLayer.ST.UseCases;
using ProgramRelayFBD.Containers.Connection;
using ProgramRelayFBD.Containers.ContainersCompilation;
using ProgramRelayFBD.Containers.Meta;
using ProgramRelayFBD.Containers.Meta.Serialization;
using ProgramRelayFBD.Containers.Services;
using ProgramRelayFBD.DomainLayer.PackageExportServices;
using ProgramRelayFBD.DomainLayer.PackageExportServices.Dependencies;
using System.ComponentModel.Composition;
using ControlLibrary;
using Driver;
using ProgramRelayFBD.ApplicationLayer.Connections.UseCases;
using ProgramRelayFBD.ApplicationLayer.Factories;
using ProgramRelayFBD.ApplicationLayer.Simulation.Factories;
using ProgramRelayFBD.ApplicationLayer.Simulation.Repositories.Transmission;
using ProgramRelayFBD.ApplicationLayer.Simulation.Repositories.Transmission.Data;
using ProgramRelayFBD.ApplicationLayer.Simulation.VariablePanelManagers;
using ProgramRelayFBD.ApplicationLayer.UseCases.Variables;
using ProgramRelayFBD.Commands.Simulation;
using ProgramRelayFBD.Containers.AddOns.Temperature;
using ProgramRelayFBD.DeviceManager;
using ProgramRelayFBD.DomainLayer.ContainersVer2.VariableGeneratorService;
using ProgramRelayFBD.Factories.Compilation;
using ProgramRelayFBD.Helper.LoadAssembly;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.VariableTable.Bindings;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.VariableTable.Persistence;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.VariableTable.Services;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.VariableTable.Services.Validators;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Debugging.Controls.Breakpoints.UseCases;
using ProgramRelayFBD.InfrastructureLayer.Debuging.CommandCompilers;
using ProgramRelayFBD.InfrastructureLayer.Debuging.DTO;
using ProgramRelayFBD.InfrastructureLayer.Debuging.Models;
using ProgramRelayFBD.InfrastructureLayer.Debuging.ViewModels;
using ProgramRelayFBD.InfrastructureLayer.Details.USControls;
using ProgramRelayFBD.InfrastructureLayer.Details.USControls.Dialogs.MemoryModificationServices;
using ProgramRelayFBD.InfrastructureLayer.Details.USControls.Dialogs.StropProgramPanelManagers;
using ProgramRelayFBD.InfrastructureLayer.Details.USControls.Dialogs.VariableServices;
using ProgramRelayFBD.InfrastructureLayer.Exporting.ContainerExporting;
using ProgramRelayFBD.InfrastructureLayer.Exporting.ProjectDigitalSignature;
using ProgramRelayFBD.InfrastructureLayer.Services.Initialisation;
using ProgramRelayFBD.InfrastructureLayer.Services.Logger;
using ProgramRelayFBD.InfrastructureLayer.UseCases.Compilations;
using ProgramRelayFBD.InfrastructureLayer.UseCases.FlagAndSystemRegister;
using ProgramRelayFBD.InfrastructureLayer.UseCases.Messages;
using ProgramRelayFBD.InfrastructureLayer.UseCases.Message.Commands;
using ProgramRelayFBD.ViewModel.SettingsClearDevice;
using ProgramRelayFBD.ApplicationLayer.Simulation.VariablePanelManagers.Observers;
using ProgramRelayFBD.ApplicationLayer.UseCases.Variables.Clipboard;
using ProgramRelayFBD.Commands.ContainerHelpCommands;
using ProgramRelayFBD.Commands.Simulations;
using ProgramRelayFBD.Commands.Variables;
using ProgramRelayFBD.Commands.Variables.Constant;
using ProgramRelayFBD.Commands.Variables.Device;
using ProgramRelayFBD.Compression;
using ProgramRelayFBD.Containers.Meta.DefaultConfigurations;
using ProgramRelayFBD.ControllerConfiguration.connectToDevice;
using ProgramRelayFBD.Controls;
using ProgramRelayFBD.Containers.AddOns.Modbus;
using ProgramRelayFBD.Containers.Containers.Meta;
using ProgramRelayFBD.Containers.DataProvider;
using ProgramRelayFBD.Containers.Plugins;
using ProgramRelayFBD.Diagram;
using ProgramRelayFBD.DomainEvents;
using ProgramRelayFBD.DomainEvents.Connection;
using ProgramRelayFBD.DomainLayer.ContainersVer2.MetaDataGeneration;
using ProgramRelayFBD.DomainLayer.ContainersVer2.MetaDataGeneration.VariableTable;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Serialization;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Serialization.Variable;
using ProgramRelayFBD.DomainLayer.ContainersVer2.UseCases;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Variables;
using ProgramRelayFBD.DomainLayer.Debuging;
using ProgramRelayFBD.DomainLayer.Debuging.ValueObjects;
using ProgramRelayFBD.DomainLayer.Project.UseCases.ConnectionEvent;
using ProgramRelayFBD.DomainLayer.SchemeModels.Matching;
using ProgramRelayFBD.DomainLayer.ST.Exceptions;
using ProgramRelayFBD.DomainLayer.Variables.Services;
using ProgramRelayFBD.InfrastructureLayer.Adapters.AddOn;
using ProgramRelayFBD.InfrastructureLayer.Adapters.AddOns.Discord;
using ProgramRelayFBD.InfrastructureLayer.Adapters.AddOns.Observers;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Containers.ContainersMetaServices;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Containers.DataProvider;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Debugging.Controls;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Debugging.Controls.FastAccess;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Debugging.Controls.Watch;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Debugging.Controls.Watch.Deserializing;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Debugging.Watching;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Exceptions;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ST.Localization;
using ProgramRelayFBD.InfrastructureLayer.Debuging.Commands.ByProgram;
using ProgramRelayFBD.InfrastructureLayer.Exporting;
using ProgramRelayFBD.InfrastructureLayer.Exporting.StExporting;
using ProgramRelayFBD.InfrastructureLayer.Fast;
using ProgramRelayFBD.InfrastructureLayer.Fast.Data;
using ProgramRelayFBD.InfrastructureLayer.Migrations;
using ProgramRelayFBD.InfrastructureLayer.Serialization.Json;
using ProgramRelayFBD.InfrastructureLayer.UseCases.CodeEditor;
using ProgramRelayFBD.InfrastructureLayer.UseCases.Containers;
using ProgramRelayFBD.InfrastructureLayer.UseCases.Containers.BaseConfigChannels;
using ProgramRelayFBD.InfrastructureLayer.UseCases.Device;
using ProgramRelayFBD.InfrastructureLayer.UseCases.Flags;
using ProgramRelayFBD.InfrastructureLayer.UseCases.Messages.Dependencies;
using ProgramRelayFBD.NetMQCommunication.DomainLayer.Interfaces;
using ProgramRelayFBD.NetMQCommunication.InfrastructureLayer.Clients;
using ProgramRelayFBD.StProgramming;
using ProgramRelayFBD.Streams;
using ProgramRelayFBD.Tools;
using ProgramRelayFBD.ViewModel;
using ProgramRelayFBD.ApplicationLayer.ST.Services;
using ProgramRelayFBD.ApplicationLayer.ST.Services.Breakpoints;
using ProgramRelayFBD.ApplicationLayer.ST.Services.Breakpoints.UseCases;
using ProgramRelayFBD.ApplicationLayer.UseCases.ST;
using ProgramRelayFBD.Containers.Meta.Constants;
using ProgramRelayFBD.DomainLayer.Events.Connection;
using ProgramRelayFBD.DomainLayer.Events.Services.Messages.Sending;
using ProgramRelayFBD.NetMQCommunication.DomainLayer.ConnectionChannels.UseCases;
using ProgramRelayFBD.NetMQCommunication.DomainLayer.ConnectionChannels.UseCases.AddOns.Discord;
using ProgramRelayFBD.NetMQCommunication.DomainLayer.ConnectionChannels.UseCases.Search.StringPattern;
using ProgramRelayFBD.Scheme.Input;
using Directory = System.IO.Directory;
using File = System.IO.File;
using MessageModel = ProgramRelayFBD.InfrastructureLayer.UseCases.Message.MessageModel;
using ResourceStrings = ProgramRelayFBD.Properties.Resources;
using MVP;
using CommandProcessor;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    public sealed partial class FormPresenter :
        BasePresenter<IFormView>,
        IPipeCommands,
        ISelectVariableService,
        ILoadVisualizationModuleService,
        ProgramRelayFBD.IConfigurationParameters,
        IMacroesLoader,
        IProjectSettingsFacade,
        Jalmenex.ExternalInterfaces.IDeviceDescriptor,
        INetworkDevicesInfo,
        IProjectModifier,
        IMainPresenter,
        ISimulationController,
        IElementEditorPresenter,
        IDomainEventHandler<DeviceTargetWasDeployedEvent>,
        IShowingMessage,
        ISchemeDocumentCollection,
        INotifyPropertyChanged
    {
        /// <summary>
        /// Opens the project file and compiles it once against the active drawing view. While it
        /// compiles, handlers for memory-usage and compilation-completed events stay registered.
        /// Every failure is sent to the callback as a Failure-formatted string instead of being
        /// thrown. Examples are a file that does not load as a DrawingDocument, an active view that
        /// is not a DrawingView, and an error raised during compilation.
        /// </summary>
        private async void OnOpenProject(string fileName, Action<string> callback)
        {
            try
            {
                // The serializer may write several errors while opening, and each one goes to the
                // callback separately. A single command can therefore produce more than one
                // Failure message before the final result.
                var streamOut = new PipeErrorStreamOut(
                    message =>
                    {
                        callback(String.Format(ResourceStrings.Failure, message));
                    });

                // The "as" cast returns null for any non-DrawingDocument result, and the throw
                // below turns that null into the Failure message in the catch.
                var drawingDocument =
                    await _serializationPresenter.OpenFileProjectAsync(fileName, streamOut).WithAggregatedExceptions()
                    as DrawingDocument;
                if (drawingDocument == null)
                {
                    throw new InvalidOperationException();
                }

                // A direct cast is used, so an active view of another type throws
                // InvalidCastException. The catch below reports that as a failure.
                var view = (DrawingView)_view.GetActiveView();
                var compiler = drawingDocument.CreateCompiler(view, true);
                // Both registrations return disposables, and Union combines them so that one using
                // block removes both handlers. This happens when compilation ends or throws, so
                // the handlers only see events raised by this compile.
                using (DomainTemplates.DomainEvents
                           .RegisterHandler<MemorySizeUsedChangedEvent>(
                               new MemorySizeUsedEventHandler(_statusPanelIndicatorsPresenter).Handle)
                           .Union(DomainTemplates.DomainEvents.RegisterAsyncHandler<CompilationCompletedEvent>
                                      (HandleCompilationCompletedEvent)))
                {
                    // The compiled output goes into a throwaway memory stream and is discarded.
                    // The command relies only on what the compile produces along the way, such as
                    // the events handled above.
                    using (MemoryStream memory = new MemoryStream())
                        await compiler.RunAsync(memory, null, default);
                }

                callback($"OpenProject {fileName}");
            }
            catch (Exception e)
            {
                // GetBaseException reports the innermost cause rather than a wrapping exception.
                callback(string.Format(ResourceStrings.Failure, e.GetBaseException()));
            }
        }

        private void OnStoreProject(string fileName, Action<string> callback)
        {
            var streamOut = new PipeErrorStreamOut(
                message =>
                {
                    callback(String.Format(ResourceStrings.Failure, message));
                });
            _serializationPresenter
                .OpenFileProjectAsync(fileName, streamOut)
                .ContinueWith(
                    async task =>
                    {
                        try
                        {
                            // Awaiting the antecedent task inside the continuation rethrows any
                            // error from opening, so open failures and save failures end in the
                            // same catch.
                            var drawingDocument = (await task) as DrawingDocument;
                            if (drawingDocument == null)
                                throw new InvalidOperationException();
                            var stream = MemoryStreamPool.RetrieveMemoryStream();
                            await _serializationPresenter.SaveProjectAsync(drawingDocument, stream, streamOut);
                            // The bytes overwrite fileName, the same path the project was read
                            // from.
                            await File.WriteAllBytesAsync(fileName, stream.ToArray());
                            // The flag is cleared only after the write succeeds. If the write
                            // fails, the document stays marked as modified.
                            Document.ClearModifiedFlag(drawingDocument);
                            callback($"#ok StoreProject {fileName}");
                        }
                        catch (Exception e)
                        {
                            callback(string.Format(ResourceStrings.Failure, e.GetBaseException()));
                        }
                    }, _currentTaskScheduler);
        }
        /// <summary>
        /// Stops device polling, applies the new port name and baud rate to the view's device, then
        /// polls again. The first device found sends "ConnectToDevice &lt;name&gt;" to the
        /// callback. If no device has been found 5000 ms after the timer is armed, the callback
        /// receives DeviceNotFound instead.
        /// </summary>
        private async void OnSettingPort(SettingSerialPort.SettingPort settings, Action<string> callback)
        {
            await _pollDeviceService.StopPollingDevices();
            var device = _view.Device;
            device.PortName = settings.Port;
            device.BaudRate = Convert.ToInt32(settings.bPS);

            // foundFlag is shared between the polling callback and the timeout timer, which may
            // run on different threads. Interlocked.Exchange and Thread.VolatileRead keep each
            // side's view of it current.
            int foundFlag = 0;
            // The timeout is armed only when there is a callback to report to. Example: a device
            // found after 2 s sets foundFlag to 1, so the check at 5 s stays silent.
            if (callback != null)
                TaskScheduler.Default.Delay(5000, () =>
                {
                    if (Thread.VolatileRead(ref foundFlag) == 0)
                        callback(String.Format(ResourceStrings.Failure, ResourceStrings.DeviceNotFound));
                });

            _pollDeviceService.StartPollingDevices((DeviceDescription deviceDescription) =>
            {
                // Null descriptions are ignored, and so is every detection after the first,
                // because callback has been cleared by then.
                if (callback == null || deviceDescription == null)
                    return;

                Interlocked.Exchange(ref foundFlag, 1);
                callback($"ConnectToDevice {deviceDescription.Name}");
                // callback is a captured variable, so setting it to null makes this lambda report
                // at most once. By then foundFlag is already 1, so the timeout lambda that shares
                // the variable does not use it either.
                callback = null;
            });
        }


        /// <summary>
        /// Each Get...Command method wraps one of this class's private handlers, together with its
        /// argument, in a new command object.
        /// </summary>
        public Factories.IPipeCommand GetExitCommand()
        {
            return new ExitCommand(OnExit);
        }

        public Factories.IPipeCommand GetConnectToDeviceCommand(SettingSerialPort.SettingPort settings)
        {
            return new ConnectToDeviceCommand(settings, OnSettingPort);
        }

        public Factories.IPipeCommand GetStoreProjectCommand(string fileName)
        {
            return new StoreProjectCommand(fileName, OnStoreProject);
        }

        public Factories.IPipeCommand GetOpenProjectCommand(string fileName)
        {
            return new OpenProjectCommand(fileName, OnOpenProject);
        }


        #region IConfigurationParameters implementation
        /// <summary>
        /// Flattens the device parameters of every model info in every project settings model,
        /// built with one shared factory. The query is lazy, so it reads the repository when it is
        /// enumerated. Cast&lt;Parameter&gt; then requires every produced item to be a Parameter at
        /// that point.
        /// </summary>
        public IEnumerable<Jalmenex.ExternalInterfaces.IParameter> GetConfigurationParameters()
        {
            var parametersFactory = new Factories.DeviceParameterFactory();
            return _projectSettingsModelRepo.GetAll()
                .GetAllModelInfos()
                .SelectMany(item => item.GetDeviceParameters(parametersFactory)).Cast<Parameter>();
        }

        public void ValidateParameters(Jalmenex.ExternalInterfaces.IDeviceCommunication deviceCommunication)
        {
        }
        #endregion

        /// <summary>
        /// Clears all project-scoped state so that the next project starts empty: device settings,
        /// mapping parameters, the visualization module, variable-panel managers, the ST and
        /// metadata repositories, unique-id modifiers, container matching data and container
        /// templates.
        /// </summary>
        internal void CloseProject()
        {
            ResetDeviceSettings();
            _mappingParameterRepository.Clear();
            DisposeVisualizationModule();
            ResetManagersToVariablePanel();
            _stFunctionRepo.Clear();
            _stFunctionBlockRepo.Clear();
            _functionMetaDataRepo.Clear();
            _functionBlockMetaDataRepo.Clear();
            _standardFunctionBlockRepo.Clear();
            _variableUniqueIdModificatorRepository.Clear();
            _parametersFromContainersMatchingRepository.Clear();
            // The buttons are removed from the view before the list is cleared, because the
            // removal service needs the list to know which buttons to take off.
            new RemoveToolbarButtonsService()
                .RemoveFromMainView(_toolbarButtonsFromOtherContexts, _view);
            _toolbarButtonsFromOtherContexts.Clear();
            UnregisterUsagesPanel();
            _containerTemplateRepository.Clear();
            // The null-conditional call skips cleanup when the current device has no target.
            GetDeviceTarget(_currentDeviceDescription.Dev)?.CleanupDeployment();
        }

        /// <summary>
        /// Returns true if at least one document has a main view that is a DrawingView with the
        /// simulator enabled and whose document the serialization presenter can serialize.
        /// Documents without a main view are skipped, and an empty sequence gives false. Any stops
        /// at the first match because the query is lazy.
        /// </summary>
        internal bool AnySimulatorEnabled(IEnumerable<NUIDocument> nuiDocuments)
        {
            var simulatingDocuments = nuiDocuments
                .Select(GetMainView)
                .Where(view => view != null)
                .Select(
                    view => new
                    {
                        view,
                        drawingView = view as DrawingView
                    })
                .Select(
                    a => new
                    {
                        a.drawingView,
                        nDrawingDocument = a.view.Document
                    })
                .Where(
                    a => a.drawingView is { IsEnabledSimulator: true }
                         &&
                         _view.SerializationPresenter.CanSerialize(a.nDrawingDocument))
                .Select(a => a.nDrawingDocument);
            
            return simulatingDocuments.Any();
        }

        /// <summary>
        /// Loads the map from help page Id to file name from an XML file in the application's base
        /// directory. It caches the map in _helpPages after the first successful read. If the file
        /// is missing, the result is null and no cache is set, so the next call tries again. If two
        /// entries share an Id, ToDictionary throws ArgumentException, and that exception is not
        /// caught here.
        /// </summary>
        internal IDictionary<string, string> GetHelpPages()
        {
            if (_helpPages != null)
                return _helpPages;
            var serializer =
                new XmlSerializer(typeof(List<HelpPageCollectionItem>));
            try
            {
                using Stream file =
                    File.OpenRead(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Brand.Current.GetHelpPagesName()));

                _helpPages =
                    ((List<HelpPageCollectionItem>)serializer.Deserialize(file)!).ToDictionary(key => key.Id,
                        element => element.FileName);
            }
            catch (FileNotFoundException)
            {
            }
            return _helpPages;
        }

        /// <summary>
        /// Moves focus back and forth to draw attention to control. It focuses control, then twice
        /// waits 150 ms, focuses other, waits 150 ms and refocuses control. That is about 600 ms in
        /// all, and it ends with focus on control.
        /// </summary>
        internal async Task FlashControl(Control control, Control other)
        {
            control.Focus();
            for (int i = 0; i < 2; ++i)
            {
                await Task.Delay(150);
                other.Focus();
                await Task.Delay(150);
                control.Focus();
            }

        }

        /// <summary>
        /// Each Fire method raises its event only when there is at least one subscriber. It copies
        /// the delegate first so that the null check and the call use the same instance.
        /// </summary>
        private void FireUpdatesStatusPanelShowing()
        {
            var handler = UpdatesStatusPanelShowing;
            handler?.Invoke(this, EventArgs.Empty);
        }

        private void FireSimulatorTimeCycleChanged(uint timeCycle)
        {
            var handler = SimulatorTimeCycleChanged;
            handler?.Invoke(this, timeCycle);
        }

        private void FireDocumentAdded(NUIDocument document)
        {
            var handler = DocumentAdded;
            handler?.Invoke(this, document);
        }
        private void FireWatchPanelVisibleChanged()
        {
            var handler = WatchPanelVisibleChanged;
            handler?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Returns the first item whose Bounds contain the point, or null if none does.
        /// ToolStripItem.Bounds is relative to the item's owner, so mousePosition must use the same
        /// coordinates.
        /// </summary>
        internal ToolStripItem HitTestStatusPanel(System.Drawing.Point mousePosition, IEnumerable<ToolStripItem> panels)
        {
            return panels.FirstOrDefault(item =>
                item.Bounds.Contains(mousePosition));
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Passes the name of the property referenced by the lambda, for example () =&gt;
        /// SomeProperty, to the string-based overload above.
        /// </summary>
        private void OnPropertyChanged<T>(Expression<Func<T>> action)
        {
            OnPropertyChanged(GetPropertyName(action));
        }

        /// <summary>
        /// The cast requires the lambda body to be a plain member access. Any other expression,
        /// such as a method call, throws InvalidCastException.
        /// </summary>
        private static string GetPropertyName<T>(Expression<Func<T>> action)
        {
            return ((MemberExpression)action.Body).Member.Name;
        }

        #endregion

        /// <summary>
        /// Activates the tab if the document is already open, and then reports no warnings.
        /// Otherwise it opens the macro through the serialization presenter. Warnings gathered
        /// during the open are joined with "&lt;br/&gt;" and passed to failedCallback. The wait
        /// cursor is reset in finally, so it is restored even when opening throws.
        /// </summary>
        private async Task<NUIDocument> GetOpenDocumentAsync(Guid documentId, Action<string> failedCallback = null)
        {
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                var document = FindAmongOpenedDocuments(documentId);
                if (document != null)
                {
                    _view.DockManager.DocumentManager.ActiveDocument = document;
                    return document;
                }

                // The collector is cleared first so that only warnings from this open are
                // reported.
                WarningCollector.Clear();
                var result =
                    await _serializationPresenter.OpenMacroAsync(documentId, _view).WithAggregatedExceptions();
                string warning = WarningCollector.Get("<br/>");
                if (!String.IsNullOrEmpty(warning))
                    failedCallback?.Invoke(warning);
                return result;
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Opens or activates the editor for documentId. Cancellation and InvalidOperationException
        /// are handled through HandleMacroEditError, and any other AggregateException is rethrown
        /// to the caller.
        /// </summary>
        public async Task ShowDocumentEditor(Guid documentId, Action<string> failedCallback = null)
        {
            try
            {
                await GetOpenDocumentAsync(documentId, failedCallback).WithAggregatedExceptions();
            }
            catch (AggregateException ex)
            {
                if (HandleMacroEditError(ex))
                    return;
                throw;
            }
        }

        /// <summary>
        /// Flattens nested aggregates and classifies the root cause. Cancellation is dropped
        /// silently, an InvalidOperationException is shown in an error box, and both return true.
        /// AggregateException.GetBaseException only descends while there is exactly one inner
        /// exception. With two unrelated inner exceptions, it returns the aggregate itself, which
        /// matches no case here, so false is returned and the caller rethrows.
        /// </summary>
        private bool HandleMacroEditError(AggregateException ex)
        {
            var baseException = ex.Flatten().GetBaseException();
            switch (baseException)
            {
                case OperationCanceledException _:
                    return true;
                case InvalidOperationException invalidOperationException:
                    MessageBoxEx.Show(
                        invalidOperationException.Message,
                        Brand.Current.AppTitle,
                        MessageBoxButtons.OK,
                        Jalmenex.ExternalInterfaces.JalmenexSystemImages.Error,
                        _view.Window
                    );
                    return true;
            }

            return false;
        }
        /// <summary>
        /// Project documents go through the same tab creation as macros, but the created tab is not
        /// returned to the caller.
        /// </summary>
        public void AddTabOfProjectDocument(DrawingDocument document, string nameDocument, bool isNewDocument)
        { 
            AddTabDocument(document, nameDocument, isNewDocument);
        }

        /// <summary>
        /// Activates the open ST editor tab whose document has this CodeElementId; if there is
        /// none, it asks the edit service to open the function with the given text selection.
        /// SingleOrDefault expects at most one matching tab, and with two it throws before the try.
        /// Known failures from the edit service become message boxes: contract and not-found errors
        /// as warnings, a wrong password as an error, and any other InvalidOperationException with
        /// details.
        /// </summary>
        public void ShowDocumentByFunctionId(Guid functionId, int startLine = 0, int startColumn = 0, int endLine = 0, int endColumn = 0)
        {
            var document =
                _view.DockManager.DocumentManager.Documents.SingleOrDefault((doc =>
                    {
                        var editor = doc.Client as Adapters.ST.EditorAdapter;
                        return editor != null && editor.Document.CodeElementId == functionId;
                    }
                ));
            if (document != null)
            {
                _view.DockManager.DocumentManager.ActiveDocument = document;
                return;
            }
            try
            {
                _editCalledProgramElementService.EditByFunctionId(functionId, new TextSelectionData(startLine, startColumn, endLine, endColumn));
            }
            catch (ContractException ex)
            {
                // The message comes from the innermost cause of the contract failure, not from the
                // wrapping exception.
                ShowMessage(
                    ex.GetBaseException().Message,
                    MessageBoxButtons.OK,
                    Jalmenex.ExternalInterfaces.JalmenexSystemImages.Exclamation);
            }
            catch (FunctionNotFoundException ex)
            {
                ShowMessage(ex.Message, MessageBoxButtons.OK, Jalmenex.ExternalInterfaces.JalmenexSystemImages.Exclamation);
            }
            catch (WrongPasswordException ex)
            {
                ShowMessage(ex.Message, MessageBoxButtons.OK,  Jalmenex.ExternalInterfaces.JalmenexSystemImages.Error);
            }
            catch (InvalidOperationException ex)
            {
                ShowErrorMessageWithDetails(ex);
            }
        }

        /// <summary>
        /// Does the same for function blocks as ShowDocumentByFunctionId does for functions. The
        /// not-found case here is FunctionBlockNotFoundException.
        /// </summary>
        public void ShowDocumentByFunctionBlockId(Guid functionBlockId, int startLine = 0, int startColumn = 0, int endLine = 0, int endColumn = 0)
        {
            var document =
                _view.DockManager.DocumentManager.Documents.SingleOrDefault((doc =>
                    {
                        var editor = doc.Client as Adapters.ST.EditorAdapter;
                        return editor != null && editor.Document.CodeElementId == functionBlockId;
                    }
                ));
            if (document != null)
            {
                _view.DockManager.DocumentManager.ActiveDocument = document;
                return;
            }
            try
            {
                _editCalledProgramElementService.EditByFunctionBlockId(functionBlockId, new TextSelectionData(startLine, startColumn, endLine, endColumn));

            }
            catch (ContractException ex)
            {
                 ShowMessage(
                     ex.GetBaseException().Message,
                     MessageBoxButtons.OK,
                     Jalmenex.ExternalInterfaces.JalmenexSystemImages.Exclamation);
            }
            catch (FunctionBlockNotFoundException ex)
            {
                ShowMessage(ex.Message, MessageBoxButtons.OK, Jalmenex.ExternalInterfaces.JalmenexSystemImages.Exclamation);
            }
            catch (WrongPasswordException ex)
            {
                ShowMessage(ex.Message, MessageBoxButtons.OK,  Jalmenex.ExternalInterfaces.JalmenexSystemImages.Error);
            }
            catch (InvalidOperationException ex)
            {
                ShowErrorMessageWithDetails(ex);
            }
        }

        /// <summary>
        /// Passes the update to the shared ST component service together with this presenter's
        /// element-initialization service. The same pairing is used for function blocks below.
        /// </summary>
        public async Task UpdateStFunctionElementOnScheme(Guid uniqueId, StFunctionElement oldStFunctionElement, DrawingDocument drawingDocument)
        {
            await _updateStComponentOnSchemeService.UpdateFunction(uniqueId, oldStFunctionElement, drawingDocument, _initializeElementService);

        }

        public async Task UpdateStFunctionBlockElementOnScheme(Guid uniqueId, StFunctionBlockElement oldStFunctionBlockElement, DrawingDocument drawingDocument)
        {
            await _updateStComponentOnSchemeService.UpdateFunctionBlock(uniqueId, oldStFunctionBlockElement, drawingDocument, _initializeElementService);
        }
        
        public NUIDocument AddTabOfMacroDocument(DrawingDocument document, string nameDocument, bool isNewDocument)
        {
            return AddTabDocument(document, nameDocument, isNewDocument);
        }
        
        /// <summary>
        /// Builds the tab's client control with a factory chosen by document type, wraps it in an
        /// NUIDocument and raises DocumentAdded. New documents are then normalized, and the
        /// document's node-inserted events are wired to this presenter for the lifetime of the tab.
        /// A null document throws NotSupportedException.
        /// </summary>
        private NUIDocument AddTabDocument(DrawingDocument document, string nameDocument, bool isNewDocument)
        {
            Control control;

            switch (document)
            {
                case null:
                    throw new NotSupportedException();
                // Each macro tab gets a new SimulationVariableRepository of its own, and its
                // factory also receives the serialization presenter. All other documents share
                // _projectSimulationVariableRepo.
                case Macro _:
                    control = new MacroContainerFactory(_serializationPresenter, _timeSource, _compilationTaskLauncher, _truncateNameToMaxLengthService)
                    .Create(document, this, _debuggingSettings, _eventAggregator, new Repositories.Transmission.SimulationVariableRepository(), _compilerFactoryResolver,
                        _projectSettingsModelRepo, _drawingDocumentRepo, _clipboardTool, _deviceTargetRepo, _variableUniqueIdModificatorSerializer, _exportStComponentsToClipboardService, _stFunctionRepo, _stFunctionBlockRepo, _selectSimulationVariableService, _variableReferenceService);
                    break;
                default:
                    control = new MainContainerFactory(_timeSource, _compilationTaskLauncher, _truncateNameToMaxLengthService)
                    .Create(document, this, _debuggingSettings, _eventAggregator, _projectSimulationVariableRepo, _compilerFactoryResolver,
                        _projectSettingsModelRepo, _drawingDocumentRepo, _clipboardTool, _deviceTargetRepo, _variableUniqueIdModificatorSerializer, _exportStComponentsToClipboardService, _stFunctionRepo, _stFunctionBlockRepo, _selectSimulationVariableService, _variableReferenceService);
                    break;
            }
            var tabDocument = new NUIDocument(nameDocument)
            {
                Client = control,
            };
            // DocumentAdded is raised before the new-document setup below runs. Subscribers
            // therefore see a new document before its inputs and outputs have been created.
            FireDocumentAdded(tabDocument);
            if (isNewDocument)
            {
                // Zoom is reset to 1.0 on both axes for every drawing view of a new document.
                foreach (var drawingView in document.Views.OfType<NDrawingView>())
                {
                    drawingView.ScaleX = 1.0F;
                    drawingView.ScaleY = 1.0F;
                }

                // BeginInit and EndInit bracket the setup steps. If CreateInputsOutputs fails, the
                // message is shown but sizing and EndInit still run, so the document does not stay
                // in init mode.
                document.BeginInit();
                try
                {
                    document.CreateInputsOutputs();
                }
                catch (InvalidOperationException ex)
                {
                    ShowMessage(ex.Message, MessageBoxButtons.OK, Jalmenex.ExternalInterfaces.JalmenexSystemImages.Error);
                }

                // Sizes the document to its content, passing its current width, a height of 100
                // and zero margins.
                document.SizeToContent(new NSizeF(document.Width, 100), new NMargins(0));

                document.EndInit();
            }

            document.EventSinkService.NodeInserted += OnDocumentEventSinkServiceNodeInserted;

            // The handler is removed when the tab is disposed. A closed tab's document then no
            // longer calls into this presenter.
            tabDocument.Disposed +=
                (_, _) => document.EventSinkService.NodeInserted -= OnDocumentEventSinkServiceNodeInserted;

            return tabDocument;
        }

        /// <summary>
        /// Reacts only when the insert happens inside a layer whose root node is a DrawingDocument.
        /// The inserted child is passed to that document together with the element-initialization
        /// service.
        /// </summary>
        private async void OnDocumentEventSinkServiceNodeInserted(NChildNodeEventArgs e)
        {
            if (e.Node is NLayer { RootNode: DrawingDocument document })
            {
                await document.HandleNodeInsertedEvent(e.Child, _initializeElementService).WithAggregatedExceptions();
            }
        }

        /// <summary>
        /// Passes the request to the add-ons installer facade and returns whatever object it gives
        /// back.
        /// </summary>
        internal IDisposable CreateWaitCursor()
        {
            return _addOnsInstallerFacade.CreateWaitCursor();
        }
    }
}
