/*
 * This part of the main presenter starts online debugging, writes a project file to the device
 * when asked through a pipe command, registers domain event handlers for variable changes, and
 * builds property-grid descriptors for dynamic parameters. Online debugging goes through
 * _compilationTaskLauncher, which cancels any queued task before it runs the debugging service.
 * StoreProject opens the project through _projectFileController and then reuses
 * StoreProgramToDeviceAsync with a programming controller built for the view's device. The two
 * Register methods are iterators, so their handlers are built and registered only as a caller
 * enumerates them, and each registration comes back as an IDisposable.
 * CreateParameterPropertyDescriptor and CreateParameterValueChangedHandler work as a pair: each
 * descriptor gets its own change handler, built from the same DynamicPropertyData.
 */
using MVP;
namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO.Ports;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows.Forms;

    using CommandProcessor;

    using ProgramRelayFBD.ApplicationLayer;
    using ProgramRelayFBD.ApplicationLayer.CommandsProcessor;
    using ProgramRelayFBD.ApplicationLayer.CommandsProcessor.ContainerCommandTypes;
    using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
    using ProgramRelayFBD.ApplicationLayer.ContainersVer2.VariableTable;
    using ProgramRelayFBD.ApplicationLayer.ContainersVer2.VariableTable.MappingParameters;
    using ProgramRelayFBD.ApplicationLayer.CreateModel.Layout;
    using ProgramRelayFBD.ApplicationLayer.Interfaces;
    using ProgramRelayFBD.ApplicationLayer.OnlineDebugging;
    using ProgramRelayFBD.ApplicationLayer.Repositories;
    using ProgramRelayFBD.ApplicationLayer.Repositories.Containers;
    using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
    using ProgramRelayFBD.ApplicationLayer.Services;
    using ProgramRelayFBD.ApplicationLayer.Services.ChangedParameters;
    using ProgramRelayFBD.ApplicationLayer.Services.ChangedParameters.AppSettings;
    using ProgramRelayFBD.ApplicationLayer.Services.ChangedParameters.Events;
    using ProgramRelayFBD.ApplicationLayer.Services.Export;
    using ProgramRelayFBD.ApplicationLayer.Services.ImportExport;
    using ProgramRelayFBD.ApplicationLayer.Services.NamingServices;
    using ProgramRelayFBD.ApplicationLayer.Simulation;
    using ProgramRelayFBD.ApplicationLayer.ST;
    using ProgramRelayFBD.ApplicationLayer.VariablesTable;
    using ProgramRelayFBD.DomainLayer;
    using ProgramRelayFBD.DomainLayer.ContainersVer2;
    using ProgramRelayFBD.DomainLayer.ContainersVer2.Events;
    using ProgramRelayFBD.DomainLayer.ContainersVer2.General;
    using ProgramRelayFBD.DomainLayer.ContainersVer2.Master;
    using ProgramRelayFBD.DomainLayer.ContainersVer2.Master.CreateControl;
    using ProgramRelayFBD.DomainLayer.DrawDiagramLines;
    using ProgramRelayFBD.DomainLayer.Events;
    using ProgramRelayFBD.DomainLayer.Helper;
    using ProgramRelayFBD.DomainLayer.Interfaces;
    using ProgramRelayFBD.DomainLayer.Macroses;
    using ProgramRelayFBD.DomainLayer.Project;
    using ProgramRelayFBD.DomainLayer.Project.Export;
    using ProgramRelayFBD.DomainLayer.Project.Validations;
    using ProgramRelayFBD.DomainLayer.Scheme;
    using ProgramRelayFBD.DomainLayer.Services.NamingServices;
    using ProgramRelayFBD.DomainLayer.ST;
    using ProgramRelayFBD.DomainLayer.VariableDescriptors.VariableReferences;
    using ProgramRelayFBD.DomainLayer.Visualization;
    using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2;
    using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Master;
    using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Master.ImportExport;
    using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.TransportContext;
    using ProgramRelayFBD.InfrastructureLayer.Adapters.FormManage.ErrorList;
    using ProgramRelayFBD.InfrastructureLayer.Adapters.Macroses;
    using ProgramRelayFBD.InfrastructureLayer.Adapters.OnlineDebugging;
    using ProgramRelayFBD.InfrastructureLayer.Adapters.ProjectValidations;
    using ProgramRelayFBD.InfrastructureLayer.Adapters.Protocols;
    using ProgramRelayFBD.InfrastructureLayer.Adapters.ST;
    using ProgramRelayFBD.InfrastructureLayer.Adapters.ST.Conversion;
    using ProgramRelayFBD.InfrastructureLayer.Adapters.ST.Conversion.ConverterVer2;
    using ProgramRelayFBD.InfrastructureLayer.Adapters.ST.OnlineDebugging;
    using ProgramRelayFBD.InfrastructureLayer.Adapters.VariableTable;
    using ProgramRelayFBD.InfrastructureLayer.Adapters.VariablesTable;
    using ProgramRelayFBD.PresentationLayer;
    using ProgramRelayFBD.PresentationLayer.ContainerVer2.Master.CreateControl;
    using ProgramRelayFBD.PresentationLayer.Controls;
    using ProgramRelayFBD.PresentationLayer.Controls.VisualFunctionBlock;
    using ProgramRelayFBD.PresentationLayer.MappingTable.Dialog;
    using ProgramRelayFBD.PresentationLayer.MessageBoxes;
    using ProgramRelayFBD.PresentationLayer.NDiagram;
    using ProgramRelayFBD.PresentationLayer.Settings;
    using ProgramRelayFBD.PresentationLayer.StartPageForm;
    using ProgramRelayFBD.PresentationLayer.VariablesTable;
    using ProgramRelayFBD.Properties;

    using IElementEditorPresenter = InfrastructureLayer.Adapters.IElementEditorPresenter;

    using IWindow = InterfacesLibrary.IWindow;

    using Location = System.Drawing.Point;

    using IDataIdentificator = ApplicationLayer.Interfaces.IDataIdentificator;

    using AllignFbsOnSchemeSettingsService = PresentationLayer.AllignFbsOnSchemeSettingsService;

    using VariableNameChangedHandler = ApplicationLayer.ContainersVer2.VariableTable.VariableNameChangedHandler;

    using VariableTypeChangedHandler = ApplicationLayer.ContainersVer2.VariableTable.VariableTypeChangedHandler;

    using INetworkDevicesInfo = DomainLayer.Interfaces.INetworkDevicesInfo;

    using LogTransportController = ProgramRelayFBD.ApplicationLayer.LogTransportController;
    using LogTransportService = ProgramRelayFBD.ApplicationLayer.LogTransportService;

    using Jalmenex.ExternalInterfaces;
    using Jalmenex.ExternalInterfaces.Interfaces;
    using Jalmenex.General;
    using Jalmenex.ProgrammableRelay;
    using ProjectInfoFormHandler = PresentationLayer.Controls.ProjectInfoFormHandler;
    using IntVariables = DomainLayer.VariableDescriptors.InternalVariableAccount.IntVariables;
    using VariableReferenceRemoved = ProgramRelayFbd.Messages.Events.VariableReferenceRemoved;
    using ProgramRelayFBD.PresentationLayer.Settings.MultiSettingsEditor;
    using ProgramRelayFbd.Messages.Commands;
    using ProgramRelayFBD.ApplicationLayer.CreateModel.Document;
    using System.Linq;
    using UserHostApplication;
    using ProgramRelayFBD.ApplicationLayer.Services.ModuleLoading;
    using InfrastructureLayer.Adapters.ContainersVer2.Master.VariableTable;
    using ProgramRelayFBD.ApplicationLayer.Services.AddOns;
    using ProgramRelayFBD.DomainLayer.ContainersVer2.Master.CreateControl.CreateDynamicParameters;
    using ProgramRelayFBD.ApplicationLayer.References;
    using ProgramRelayFBD.ApplicationLayer.SchemeEditor.InputServices;
    using ProgramRelayFBD.PresentationLayer.Input;
    using ProgramRelayFBD.ApplicationLayer.AddVariables;
    using ProgramRelayFBD.ApplicationLayer.VariableSuggestion;
    using ProgramRelayFBD.InfrastructureLayer.Adapters.VariableSuggestion;
    using ProgramRelayFBD.DomainLayer.NDiagram;
    using ProgramRelayFBD.ApplicationLayer.ContainersVer2.References;
    using ProgramRelayFBD.ApplicationLayer.Services.VariablesToArrayConverter;
    using ProgramRelayFBD.InfrastructureLayer.Adapters.Containers.VariableModelRepository;
    using Jalmenex.Compiling;
    using System.Threading;
    using System.Threading.Tasks;
    using Jalmenex.ProgrammableRelay;
    using Jalmenex.ProgrammableRelay.Events;
    using VariableTypeChangedEvent = Jalmenex.ProgrammableRelay.Events.VariableTypeChangedEvent;
    using VariableNameChangedEvent = Jalmenex.ProgrammableRelay.Events.VariableNameChangedEvent;
    using ProgramRelayFBD.ApplicationLayer.UsedVariables;
    using ProgramRelayFBD.InfrastructureLayer.Adapters.Containers.Models;
    using ProgramRelayFBD.ApplicationLayer.ContainersVer2.EditorWithCache;
    using ProgramRelayFBD.ApplicationLayer.Services.VariablesToArrayConverter.Events;
    using ProgramRelayFBD.ApplicationLayer.Services.Starters;
    using OnlinePostDebugViewModel = PresentationLayer.Windows.DebuggingWindow.OnlinePostDebugViewModel;
    using ProgramRelayFBD.ApplicationLayer.Loading;

    using Message;
    using ProgramRelayFBD.ApplicationLayer.Services.AddOnSettings;
    using ProgramRelayFBD.DomainLayer.ContainersVer2.Master.Interfaces;
    using ProgramRelayFBD.DomainLayer.ContainersVer2.Master.CreateControl.CreateDynamicParameters.Factories;
    using DomainTemplates;
    using ProgramRelayFBD.ApplicationLayer.ContainersVer2.VariableTable.MappingParameters.VariablesCatalogs;
    using static ProgramRelayFBD.DomainLayer.DrawDiagramLines.NavigateDiagram;
    using Jalmenex.ContentUpdater.LicenseChecker;
    using Jalmenex.ContentUpdater.Options;

    public sealed partial class FormPresenter : BasePresenter<IFormView>
        , IConfigurationParameters
        , IPipeCommands
        , INotifyPropertyChanged
        , ISelectVariableService
        , IProjectSettingsFacade
        , IDeviceDescriptor
        , INetworkDevicesInfo
        , IProjectModifier
        , IShowingMessage
        , IMacroesLoader
        , IMainPresenter
        , ISchemeDocumentCollection
        , ISimulationController
        , IElementEditorPresenter
        , DomainTemplates.IDomainEventHandler<DeviceTargetWasDeployedEvent>
        , ILoadVisualizationModuleService
    {
        /// <summary>
        /// The transport and the StartOnlineDebugPresenter are created inside the delegate, so they
        /// are built when the launcher invokes it, not when this method is called. The device,
        /// however, is loaded right away.
        /// </summary>
        public async Task EnableOnlineDebugModeAsync(IOnlineDebuggingSchemeView debuggingSchemeView)
        {
            // This token source is shared by the start-debug presenter and the queued debugging
            // task. It is disposed when this method finishes, so it must not be used after the
            // awaited call returns.
            using var cancellation = new CancellationTokenSource();
            // Both local handlers are passed to the debugging service. They add a view model for
            // an ST function, or for the function block instance with the given identifier,
            // whenever the service raises them.
            void stFunctionEventHandler() => _stFunctionPresenter.Add(new FunctionDebuggingViewModelFactory
                (this._currentDeviceDescription, this.Document));
            // The same instance identifier is used as the presenter key and to build the view
            // model, so each entry matches its function block instance.
            void stFunctionBlockEventHandler(string instanceUid) =>
                _stFunctionBlockPresenter.Add(instanceUid, new OnlinePostDebugViewModel(instanceUid));
            // The device is loaded once from the current description and is used only to choose
            // the debugging transport.
            var device = _inMemoryDeviceLoader.Load(_currentDeviceDescription);

            void RunSchemeToOnlineDebug()
            {
                var schemeCancellation = new CancellationTokenSource();
                _compilationTaskLauncher.CancelPreviousTaskAndRunNext(async () =>
                {
                    try
                    {
                        await StartSchemeToOnlineDebug(debuggingSchemeView, schemeCancellation.Token)
                            .WithAggregatedExceptions();
                    }
                    finally
                    {
                        schemeCancellation.Dispose();
                    }
                }, schemeCancellation);
            }

            // Any compilation or debugging task still queued on the launcher is cancelled before
            // online debugging starts, so two sessions never run on the same launcher at once.
            await _compilationTaskLauncher.CancelPreviousTaskAndRunNext(() => _onlineDebuggingService
                .EnableOnlineDebugModeAsync(debuggingSchemeView, this._debuggingSettings, 
                    stFunctionEventHandler, stFunctionBlockEventHandler,
                    this._debuggingTransportFactory.CreateByDevice(device), 
                    new StartOnlineDebugPresenter(this._showStartOnlineDebugView, this._view.Window, cancellation),
                    cancellation), cancellation);
        }
        
        /// <summary>
        /// Returns as soon as the open task has been chained. Failures in the store are written to
        /// streamOut or sent through the callback and never reach the caller. The store runs only
        /// after the open task finishes.
        /// </summary>
        private async Task StoreProject(string fileName, PipeErrorStreamOut streamOut, Action<string> callback)
        {
            // The opening task is chained with ContinueWith and is not awaited here, so this
            // method returns before the store finishes. Results arrive through the callback and
            // the error stream.
            this._projectFileController.Open(fileName)
                .ContinueWith(
                    async projectOpenTask =>
                    {
                        // If the file fails to open, the caller gets a formatted failure message
                        // through the callback and nothing is sent to the device.
                        if (projectOpenTask.IsFaulted)
                        {
                            // The file name is placed into the cannot-open text, and that text is
                            // then placed into the general failure text. The caller gets one
                            // combined message.
                            callback(string.Format(Resources.Failure, string.Format(Resources.CanNotOpeFile,
                                fileName)));
                            // Returning here skips building the device connection, so a project
                            // that failed to open never reaches the device.
                            return;
                        }

                        // The try block also covers building DeviceCommunication and the
                        // programming controller. An exception from their constructors is
                        // therefore reported to streamOut, just like a failed store.
                        try
                        {
                            // The programming controller is built for the view's current device
                            // and device description. The callback receives "StoreProject "
                            // followed by the file name only when the store completion action
                            // runs.
                            var programStore = this.StoreProgramToDeviceAsync(streamOut,
                                FormPresenter.CreateProgrammingController(new DeviceCommunication(_view.Device,
                                    _currentDeviceDescription)),
                                () => callback("StoreProject " + fileName));

                            // Awaiting the store inside the continuation is what lets the catch
                            // clauses below see its failures. Without this await they would be
                            // lost in an unobserved task.
                            await programStore.WithAggregatedExceptions();
                        }
                        catch (ProgrammableRelayException ex)
                        {
                            // A relay exception carries its own message, which is written
                            // unchanged. This clause must come before the general Exception
                            // clause, because C# rejects a specific catch placed after a broader
                            // one.
                            streamOut.WriteMessage(ex.Message);
                        }
                        catch (AggregateException ex)
                        {
                            // Flattening first unwraps nested aggregates, so the stream gets the
                            // innermost failure's message rather than the generic aggregate text.
                            streamOut.WriteMessage(ex.Flatten().GetBaseInnerException().Message);
                        }
                        catch (Exception ex)
                        {
                            // Only the message is written, not the stack trace. This is the same
                            // format as the relay exception branch.
                            streamOut.WriteMessage(ex.Message);
                        }
                    });
        }

        /// <summary>
        /// Unlike RegisterVariableEventHandlers, this set has no handler for variables used as
        /// commands and none for NetworkVariableRemovedEvent. Callers choose between the two sets
        /// by the events they need.
        /// </summary>
        private IEnumerable<IDisposable> RegisterNetworkVariableEventHandlers(
            DrawingDocument drawingDocument,
            NetworkVariableExtensionPanelPresenter networkVariableExtensionPanelPresenter,
            ManagerVariablesPresenter presenter)
        {
            // Registered for every device family. It turns the visualization removal event into a
            // VariableReferenceRemoved message carrying the target and variable identifiers, then
            // publishes it through the event aggregator.
            yield return DomainEvents.RegisterHandler<VariableReferenceFromVisualizationRemovedEvent>(ev =>
                this._eventAggregator.Publish(new VariableReferenceRemoved(ev.TargetUniqueId, ev.VariableUniqueId)));

            // For devices whose containers are not version 2, only the visualization
            // reference-removal handler is registered.
            if (this._currentDeviceDescription.DeviceFamily.VersionContainers != 2)
                yield break;

            // The path provider is built from the drawing document's variable catalog when
            // enumeration reaches this point. That is only after the version check above has
            // passed.
            var pathProvider = new VariableParameterPathProvider(drawingDocument.ManagerInfoVariables.Catalog);
            // One handler instance serves the added, duplicated and catalog-changed events. It
            // validates text against the current device's code page and uses the name-truncation
            // service to keep names within the maximum length.
            var networkVariableEventsHandler = new NetworkVariableEventsHandler(this._mappingParameterRepository,
                new ValidateTextByCodePageService(this._currentDeviceDescription.CodePage), pathProvider,
                this._truncateNameToMaxLengthService);
            // Each yield registers one handler. A caller that stops enumerating early leaves the
            // handlers after that point unregistered.
            yield return DomainEvents.RegisterHandler<NetworkVariableAddedEvent>(networkVariableEventsHandler.Handle);
            yield return DomainEvents.RegisterHandler<NetworkVariableDuplicatedEvent>(networkVariableEventsHandler.Handle);
            yield return DomainEvents.RegisterHandler<NetworkVariableChangedCatalogEvent>(networkVariableEventsHandler.Handle);

            // This handler is shared by the default-value and type-change events. It gets the
            // extension panel, the mapping repository and the variable manager presenter, so both
            // events update the same three places.
            var variableEventsHandler = new VariableEventsHandler(networkVariableExtensionPanelPresenter,
                this._mappingParameterRepository, presenter);
            yield return DomainEvents.RegisterHandler<VariableDefaultValueChangedEvent>(variableEventsHandler.Handle);
            // VariableTypeChangedEvent is also registered in RegisterVariableChangedHandlers. If
            // both sets are enumerated, both handlers receive each type change.
            yield return DomainEvents.RegisterHandler<VariableTypeChangedEvent>(variableEventsHandler.Handle);
        }

        /// <summary>
        /// Builds one property-grid entry for a dynamic parameter. The catalog name becomes the
        /// category, and the display name, description and read-only flag come from the item. The
        /// converters, parameter type and min/max bounds are passed on to the descriptor together
        /// with the presenter. A new change handler is created for every descriptor.
        /// </summary>
        private ParameterPropertyDescriptor CreateParameterPropertyDescriptor(DynamicPropertyData item,
            AnalyzeContainerChangesService analyzeContainerChangesService,
            SaveContainerStoreModelsService saveContainerStoreModelsService,
            ISelectableElement element)
        {
            // RefreshProperties.All makes the property grid query every property again after an
            // edit. This lets read-only state and values that depend on this parameter update at
            // once.
            return new ParameterPropertyDescriptor(item.ParameterModel,
                new Attribute[]
                {
                    new BrowsableAttribute(true),
                    new CategoryAttribute(item.CatalogName),
                    new DisplayNameAttribute(item.DisplayName),
                    new DescriptionAttribute(item.Description),
                    new ReadOnlyAttribute(item.IsReadOnly),
                    new RefreshPropertiesAttribute(RefreshProperties.All)
                },
                item.DisplayTypeConverter, item.ValueTypeConverter, item.ParameterType, item.MinValue, item.MaxValue,
                this,
                this.CreateParameterValueChangedHandler(item, analyzeContainerChangesService,
                    saveContainerStoreModelsService, element));
        }

        /// <summary>
        /// The handler is bound to one device instance, container name and input/output
        /// description, all taken from data. An edit in the grid is therefore applied to exactly
        /// the container that produced the property.
        /// </summary>
        private ParameterValueChangedHandler CreateParameterValueChangedHandler(DynamicPropertyData data,
            AnalyzeContainerChangesService analyzeContainerChangesService,
            SaveContainerStoreModelsService saveContainerStoreModelsService,
            ISelectableElement element)
        {
            // The element is cast to IDynamicElement, so passing a selectable element that does
            // not implement it throws InvalidCastException when the descriptor is built.
            return new ParameterValueChangedHandler(data.DeviceInstanceUId, analyzeContainerChangesService,
                data.ContainerName, saveContainerStoreModelsService, this, (IDynamicElement)element,
                data.InputOutputDescription);
        }

        /// <summary>
        /// This is also an iterator, so registration happens only on enumeration. Each handler
        /// instance is shared by its local and remote event types, so both paths update the same
        /// panel, references and variable manager.
        /// </summary>
        private IEnumerable<IDisposable> RegisterVariableChangedHandlers(DrawingDocument projectDocument)
        {
            // In an iterator, this code runs on the first MoveNext, not when the method is called.
            // All four handlers are built before the first registration.
            var variableTypeChangedHandler = new VariableTypeChangedHandler(projectDocument,
                this._variablesPanelPresenter, this._eventAggregator, projectDocument.ManagerInfoVariables,
                this._variableReferenceService);
            // The name handler gets the same panel presenter, document, aggregator and variable
            // manager as the type handler, but not the variable reference service.
            var variableNameChangedHandler = new VariableNameChangedHandler(this._variablesPanelPresenter,
                projectDocument, this._eventAggregator, projectDocument.ManagerInfoVariables);
            // Array type changes need the variable reference service, just like plain type
            // changes. That lets references follow the new array type.
            var arrayTypeChangedHandler = new ArrayTypeChangedHandler(projectDocument,
                projectDocument.ManagerInfoVariables, this._variablesPanelPresenter, this._variableReferenceService);
            // This handler gets only the document and its variable manager, so replacing variables
            // touches no panel or references directly.
            var variableChangedByArrayHandler = new VariableChangedByArrayHandler(projectDocument,
                projectDocument.ManagerInfoVariables);

            // The local and remote type-change events go to one handler instance, so a change made
            // here or elsewhere updates the same state in the same way.
            yield return DomainEvents.RegisterHandler<VariableTypeChangedEvent>(variableTypeChangedHandler.Handle);
            yield return DomainEvents.RegisterHandler<RemoteVariableTypeChangedEvent>(variableTypeChangedHandler.Handle);
            // Name changes follow the same pattern: the local and remote events share one handler
            // instance.
            yield return DomainEvents.RegisterHandler<VariableNameChangedEvent>(variableNameChangedHandler.Handle);
            yield return DomainEvents.RegisterHandler<RemoteVariableNameChangedEvent>(variableNameChangedHandler.Handle);
            // Array type changes have no remote counterpart registered here, so only local events
            // reach this handler.
            yield return DomainEvents.RegisterHandler<ArrayTypeChangedEvent>(arrayTypeChangedHandler.Handle);
            // VariableReplacedEvent goes to the array handler because a replacement here comes
            // from converting variables to or from an array.
            yield return DomainEvents.RegisterHandler<VariableReplacedEvent>(variableChangedByArrayHandler.Handle);
        }
    }
}
