/*
 * Saves a project to the device in two stages, builds lazy sequences of domain-event handler
 * registrations, creates property-grid descriptors for container parameters, and switches the
 * active scheme into online debugging. The save stage first copies the project file, then stores
 * the program through a programming controller. Errors go either to `_callback` or to a pipe error
 * stream. Each registration method is an iterator returning the `IDisposable` values from
 * `DomainEvents.RegisterHandler`, and adds the network-variable handlers only when the device
 * family's container version is 2. Online debugging wraps the active scheme view in two decorators
 * and starts debug mode through `_compilationTaskLauncher`, which receives a cancellation source
 * with each task.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DomainTemplates;
using MVP;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.General;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.Events;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2.VariableTable;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2.VariableTable.MappingParameters;
using ProgramRelayFBD.ApplicationLayer.OnlineDebugging;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.ApplicationLayer.Services;
using ProgramRelayFBD.ApplicationLayer.Simulation;
using ProgramRelayFBD.ApplicationLayer.ST;
using ProgramRelayFBD.ApplicationLayer.VariablesTable;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Events;
using ProgramRelayFBD.DomainLayer.Events;
using ProgramRelayFBD.DomainLayer.Helper;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.DomainLayer.Project;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Master;
using ProgramRelayFBD.InfrastructureLayer.Adapters.OnlineDebugging;
using ProgramRelayFBD.InfrastructureLayer.Adapters.VariableTable;
using ProgramRelayFBD.InfrastructureLayer.OnlineDebugging;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    using ProgramRelayFBD.ApplicationLayer.Interfaces;

    public sealed partial class FormPresenter 
        :
            BasePresenter<IFormView>, 
            IConfigurationParameters, 
            IPipeCommands,
            INotifyPropertyChanged, 
            ISelectVariableService,
            IProjectSettingsFacade,
            IDeviceDescriptor, 
            INetworkDevicesInfo,
            IProjectModifier,
            IMainPresenter,
            ISchemeDocumentCollection, 
            ISimulationController, 
            IShowingMessage,
            IElementEditorPresenter, 
            ILoadVisualizationModuleService, 
            IMacroesLoader, 
            IDomainEventHandler<DeviceTargetWasDeployedEvent>
    {
        /// <summary>
        ///     Сохранение проекта в состоянии StepA
        /// </summary>
        public async Task SaveProjectOnStepA(string fileName) {
            // The stream is handed this presenter and is shared by both save stages, so its
            // `Device` is set before either stage runs. When `_view.IsTargetDevice` is true, the
            // device's `TargetDevice` is used, falling back to the device itself if that is null.
            var streamOut = new PipeErrorStreamOut(this);

            // Получение имени сетевого устройства для пересоздания файла на устройстве после прохождения первого шага загрузчика
            // В зависимости от того выбран ли Целевое устройство или Само устройство, возвращаем его имя 
            streamOut.Device = _view.Device.ApplyIf(_view.IsTargetDevice,
                systemDevice => systemDevice.TargetDevice ?? systemDevice);

            // Stage one copies the project file. If it fails, the program store below must not
            // run, so this stage returns early.
            try
            {
                await TaskExtensions.WithAggregatedExceptions(CopyProjectFileAndInvokeCallback(_view.Device, streamOut, fileName));

            }
            catch(Exception ex)
            {
                // `CanNotOpeFile` is formatted with the file name and nested inside `Failure`, and
                // the result goes to `_callback`. The exception's own text is not included in this
                // message.
                _callback(string.Format(Resources.Failure, string.Format(Resources.CanNotOpeFile, fileName)));
                // Returning here skips the programming controller, so nothing is stored on the
                // device after a failed copy.
                return;
            }

            try
            {
                // The controller talks to `_view.Device` together with
                // `_currentDeviceDescription`, whereas `streamOut.Device` may hold the resolved
                // target device instead.
                var controller = CreateProgrammingController(
                                    new DeviceCommunication(_view.Device, _currentDeviceDescription));

                // The lambda reports "StoreProject " plus the file name through `_callback`. When
                // it is invoked is left to `StoreProgramToDeviceAsync`.
                await TaskExtensions.WithAggregatedExceptions(
                                    StoreProgramToDeviceAsync(streamOut, controller,
                                    () => _callback("StoreProject " + fileName)));
            }
            catch (ProgrammableRelayException ex) {
                // Errors from this stage are written to the pipe error stream and not rethrown, so
                // the returned task completes normally even on failure. The catch clauses go from
                // specific to general, because C# rejects a derived-type catch placed after `catch
                // (Exception)`.
                streamOut.WriteMessage(ex.Message);
            }
            catch (AggregateException ex)
            {
                // `Flatten` collapses nested aggregates so that `GetBaseInnerException` can choose
                // one inner exception, and only that exception's message is written.
                streamOut.WriteMessage(ex.Flatten().GetBaseInnerException().Message);
            }
            catch (Exception ex)
            {
                // Any remaining exception type is reported by its message alone.
                streamOut.WriteMessage(ex.Message);
            }
        }

        /// <summary>
        /// Because this is an iterator, nothing is registered until the sequence is enumerated.
        /// Enumerating it twice registers every handler twice and builds new handler objects each
        /// time. The caller receives one `IDisposable` per registration, two or eight depending on
        /// the container version.
        /// </summary>
        private IEnumerable<IDisposable> RegisterVariableReferencesHandlers(ManagerVariablesPresenter variablesPresenter,
                                                                            RemoteVariableModelRepository remoteVariableModelRepo,
                                                                            DrawingDocument drawing,
                                                                            NetworkVariableExtensionPanelPresenter networkVariableExtensionPanelPresenter)
        {
            // Turns the domain event for a reference removed from a visualization into a
            // `VariableReferenceRemoved` message carrying the target and variable unique ids, and
            // publishes it on `_eventAggregator`.
            yield return DomainTemplates.DomainEvents.RegisterHandler<ProgramRelayFBD.DomainLayer.VariableDescriptors.VariableReferences.VariableReferenceFromVisualizationRemovedEvent>(
                    ev => {
                        _eventAggregator.Publish(new ProgramRelayFbd.Messages.Events.VariableReferenceRemoved(
                            ev.TargetUniqueId,
                            ev.VariableUniqueId));
                    });
            
            // когда одна переменная ссылается на другую как на команду, а потом эту переменную удаляют, то ссылка на нее тоже должна удалиться
            yield return DomainEvents.RegisterHandler<VariableAsCommandReferenceFromVariableRemovedEvent>(
                new VariableReferenceEventHandler(remoteVariableModelRepo).Handle);

            // For any container version other than 2, only the two reference handlers above are
            // yielded, and `variablesPresenter` and `networkVariableExtensionPanelPresenter` go
            // unused.
            if (_currentDeviceDescription.DeviceFamily.VersionContainers == 2)
            {
                // Builds parameter paths from the drawing's variable catalog, so the catalog must
                // exist before enumeration reaches this point.
                var variableParameterPathProvider
                    = new VariableParameterPathProvider(drawing.ManagerInfoVariables.Catalog);
                // One handler instance serves all four network-variable event types below, so any
                // state it holds is shared between them. It validates text against the device code
                // page and truncates names through `_truncateNameToMaxLengthService`.
                NetworkVariableEventsHandler networkVariableEventsHandler 
                = new NetworkVariableEventsHandler(_mappingParameterRepository, 
                                                    new ValidateTextByCodePageService(_currentDeviceDescription.CodePage),
                                                    variableParameterPathProvider, 
                                                    _truncateNameToMaxLengthService);
                
                // This method registers added, removed, duplicated and catalog-changed network
                // events. The sibling method below omits the removed event.
                yield return DomainEvents.RegisterHandler<NetworkVariableAddedEvent>(networkVariableEventsHandler.Handle);
        
                yield return DomainEvents.RegisterHandler<NetworkVariableRemovedEvent>(networkVariableEventsHandler.Handle);
        
                yield return DomainEvents.RegisterHandler<NetworkVariableDuplicatedEvent>(networkVariableEventsHandler.Handle);

                yield return DomainEvents.RegisterHandler<NetworkVariableChangedCatalogEvent>(networkVariableEventsHandler.Handle);

                // The default-value and type-change events share this handler, which works with
                // the extension panel, the mapping-parameter repository and the variables
                // presenter.
                var variableEventsHandler = new VariableEventsHandler(networkVariableExtensionPanelPresenter, 
                                                                        _mappingParameterRepository, 
                                                                        variablesPresenter);

                // Registered only under container version 2.
                yield return DomainEvents.RegisterHandler<VariableDefaultValueChangedEvent>(variableEventsHandler.Handle);

                // `VariableTypeChangedEvent` is also registered by `RegisterVariableHandlers` to a
                // different handler, so enumerating both sequences gives that event two
                // subscribers.
                yield return DomainEvents.RegisterHandler<VariableTypeChangedEvent>(variableEventsHandler.Handle);
            }
        }
        
        /// <summary>
        ///     Инициализация события изменения касающихся Сетевых переменных
        /// </summary>
        private IEnumerable<IDisposable> RegisterAdapterRepositoryWithoutIDomainEventRepository(DrawingDocument drawingDocument,
                                                                                                NetworkVariableExtensionPanelPresenter networkVariableExtensionPanelPresenter,
                                                                                                ManagerVariablesPresenter presenter)
        {
            // Repeats the visualization-reference registration of
            // `RegisterVariableReferencesHandlers`, but without the command-reference handler and
            // without `NetworkVariableRemovedEvent`. Like that method, it registers lazily, on
            // each enumeration.
            yield return DomainTemplates.DomainEvents.RegisterHandler<ProgramRelayFBD.DomainLayer.VariableDescriptors.VariableReferences.VariableReferenceFromVisualizationRemovedEvent>(
                ev => {
                    _eventAggregator.Publish(new ProgramRelayFbd.Messages.Events.VariableReferenceRemoved(
                        ev.TargetUniqueId,
                        ev.VariableUniqueId));
                });
            
            // Outside container version 2, only the single publication handler above is yielded.
            if (_currentDeviceDescription.DeviceFamily.VersionContainers == 2)
            {
                // The path provider is built from `drawingDocument`'s catalog, the document passed
                // to this method.
                var variableParameterPathProvider 
                    = new VariableParameterPathProvider(drawingDocument.ManagerInfoVariables.Catalog);
                // Built the same way as in the method above, with the code-page validator taken
                // from `_currentDeviceDescription`.
                NetworkVariableEventsHandler networkVariableEventsHandler 
                = new NetworkVariableEventsHandler(_mappingParameterRepository, 
                                                    new ValidateTextByCodePageService(_currentDeviceDescription.CodePage),
                                                    variableParameterPathProvider,
                                                    _truncateNameToMaxLengthService);
                
                // Added, duplicated and catalog-changed events share the one handler. There is no
                // removed-event registration here.
                yield return DomainEvents.RegisterHandler<NetworkVariableAddedEvent>(networkVariableEventsHandler.Handle);

                yield return DomainEvents.RegisterHandler<NetworkVariableDuplicatedEvent>(networkVariableEventsHandler.Handle);

                yield return DomainEvents.RegisterHandler<NetworkVariableChangedCatalogEvent>(networkVariableEventsHandler.Handle);

                // Same handler type as above, here given the `presenter` argument as the variables
                // presenter.
                var variableEventsHandler = new VariableEventsHandler(networkVariableExtensionPanelPresenter, 
                                                                        _mappingParameterRepository, 
                                                                        presenter);

                // Default-value and type-change events go to the shared `variableEventsHandler`.
                yield return DomainEvents.RegisterHandler<VariableDefaultValueChangedEvent>(variableEventsHandler.Handle);

                yield return DomainEvents.RegisterHandler<VariableTypeChangedEvent>(variableEventsHandler.Handle);
            }
        }

        /// <summary>
        ///     Регистрирование обработчиков изменения переменных
        /// </summary>
        private IEnumerable<IDisposable> RegisterVariableHandlers(DrawingDocument projectDocument)
        {
            // Every handler gets `projectDocument` and its `ManagerInfoVariables`, so all of them
            // act on the same document. The type-change handler also uses the reference service
            // and the event aggregator.
            var variableTypeChangedHandler = new VariableTypeChangedHandler(
                    projectDocument, 
                    _variablesPanelPresenter, 
                    _eventAggregator,
                    projectDocument.ManagerInfoVariables,
                    _variableReferenceService);

            // Handles both local and remote name-change events, using the variables panel
            // presenter and the event aggregator.
            var variableNameChangedHandler = new VariableNameChangedHandler(_variablesPanelPresenter, 
                                                                            projectDocument, 
                                                                            _eventAggregator,
                                                                            projectDocument.ManagerInfoVariables);

            // Uses the reference service and the panel presenter, as the type-change handler does.
            var arrayTypeChangedHandler = new ArrayTypeChangedHandler(projectDocument, 
                                                                      projectDocument.ManagerInfoVariables,
                                                                      _variablesPanelPresenter,
                                                                      _variableReferenceService);

            // Needs only the document and its variable manager. It is registered for
            // `VariableReplacedEvent` below.
            var variableChangedByArrayHandler = new VariableChangedByArrayHandler(
                                                                      projectDocument,
                                                                      projectDocument.ManagerInfoVariables);

            // Local and remote type changes share one handler, as do the two name-change
            // registrations below, so each pair reaches the same instance. Six registrations are
            // yielded in all, lazily.
            yield return DomainEvents.RegisterHandler<VariableTypeChangedEvent>(variableTypeChangedHandler.Handle);
        
            yield return DomainEvents.RegisterHandler<RemoteVariableTypeChangedEvent>(variableTypeChangedHandler.Handle);
            
            yield return DomainEvents.RegisterHandler<VariableNameChangedEvent>(variableNameChangedHandler.Handle);
            
            yield return DomainEvents.RegisterHandler<RemoteVariableNameChangedEvent>(variableNameChangedHandler.Handle);

            // Array type changes go to their own handler.
            yield return DomainEvents.RegisterHandler<ArrayTypeChangedEvent>(arrayTypeChangedHandler.Handle);
            
            // Variable replacement is routed to the handler built around the array-related
            // variable changes.
            yield return DomainEvents.RegisterHandler<VariableReplacedEvent>(variableChangedByArrayHandler.Handle);
        }

        /// <summary>
        ///     Создание дескриптора свойства параметра контейнера
        /// </summary>
        private ParameterPropertyDescriptor CreateParameterPropertyDescriptor(DynamicPropertyData item,
                                                                             AnalyzeContainerChangesService analyzeContainerChangesService,
                                                                             SaveContainerStoreModelsService saveContainerStoreModelsService,
                                                                             ISelectableElement element)
        {
            // The local function captures `element` and both services, and is called right away
            // when the descriptor is built. The cast to `IDynamicElement` therefore throws
            // `InvalidCastException` at that point if `element` does not implement it.
            ParameterValueChangedHandler CreateParameterValueChangedHandler(DynamicPropertyData data)
            {
                return new ParameterValueChangedHandler(data.DeviceInstanceUId,
                                                        analyzeContainerChangesService,
                                                        data.ContainerName,
                                                        saveContainerStoreModelsService,
                                                        this,
                                                        (IDynamicElement)element,
                                                        data.InputOutputDescription);
            }

            // The attributes control the property grid. The property is always browsable, it is
            // grouped by `CatalogName`, and its read-only state comes from `IsReadOnly`.
            // `RefreshProperties.All` makes the grid re-query all properties after a value change.
            // Converters, type and min/max bounds pass straight through to the descriptor.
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
                                                   item.DisplayTypeConverter,
                                                   item.ValueTypeConverter,
                                                   item.ParameterType,
                                                   item.MinValue,
                                                   item.MaxValue,
                                                   this,
                                                   CreateParameterValueChangedHandler(item));
        }

        /// <summary>
        ///     Нажатие на кнопку включения режима отладки
        ///     включаем режим отладки нашей программы
        /// </summary>
        public async Task EnableOnlineDebug() {
            //если есть проект, то, нужно запустить onlinedebug 
            if (_view.Device.ConfigurationDescription is null) {
                // Without a configuration description there is nothing to debug, so the method
                // returns before any view or log state changes.
                return;
            }

            if (drawingDocument == null) {
                // Online debugging also needs an open drawing document, and its scheme sources are
                // read lazily further down.
                return;
            }

            // Отображаем окно, что запущена отладка
            var schemeView = _view.SchemeViewActive;
            schemeView.EnableLogMessages = false;
            try
            {
                // Start the log manager ...
                JalmenexLog.Manager.StartLogManager();

                // ... and register for events.
                JalmenexLog.Manager.OpenLogRecord += OpenLog;

                schemeView.EnableLogMessages = true;
            }
            catch (Exception exception)
            {
                // A logger failure is logged and shown to the user, but it does not abort
                // debugging, and log messages stay disabled.
                _logger.Error(exception.Message);
                
                _eventAggregator.Publish(new MessageBoxEventArg(
                    MessageBoxKind.Error,
                    $"{Resources.ErrorOnStartingLogger} {exception.Message}. {Resources.WorkWillContinue}",
                    Resources.Caption
                ));
            }

            // Declared before assignment because the restart lambda inside the initializer refers
            // to `debuggingSchemeView`. C# rejects reading a local inside its own declaring
            // initializer.
            IOnlineDebuggingSchemeView debuggingSchemeView = null;
            // The chain wraps the active view first in `OnlineDebuggingSchemeViewDecorator`, then
            // in the error-processing decorator. That decorator gets the cloud signing repository,
            // lazy scheme sources, an event-id lookup, a restart action, configuration and logger.
            debuggingSchemeView = schemeView
                                        .Apply(x => new OnlineDebuggingSchemeViewDecorator(x))
                                        .Apply(x => new OnlineDebuggingSchemeViewProcessingError(x,
                                                    _head.SigningRepositoryOnCloud,
                                                    () => drawingDocument.SchemeSources,
                                                    (uniqId) =>
                                                    {
                                                        // Looks up data for a unique id by publishing a
                                                        // `ForEventId` query on the event aggregator.
                                                        var query = new ProgramRelayFbd
                                                                        .Messages
                                                                        .Queries
                                                                        .ForEventId()
                                                                        {
                                                                            EventId = uniqId
                                                                        };

                                                        var result = _eventAggregator.Publish(query);

                                                        // `First` throws `InvalidOperationException` if the
                                                        // publish returned no results. With several results,
                                                        // only the first is used.
                                                        var ret = result.First();

                                                        return ret;
                                                    },
                                                    _eventAggregator,
                                                    () =>
                                                    {
                                                        // Each restart gets a fresh token source, which is
                                                        // passed to the launcher with the task so that the
                                                        // previous task can be cancelled before this one
                                                        // runs.
                                                        var cancellation1 = new CancellationTokenSource();

                                                        _compilationTaskLauncher.CancelPreviousTaskAndRunNext(async () =>
                                                        {
                                                            try
                                                            {
                                                                await TaskExtensions.WithAggregatedExceptions(
                                                                    StartSchemeToOnlineDebug(debuggingSchemeView, cancellation1.Token));
                                                            }
                                                            finally
                                                            {
                                                                // The token source is disposed in `finally` once the
                                                                // restarted debug run ends, whether it succeeds or
                                                                // throws.
                                                                cancellation1.Dispose();
                                                            }
                                                        }, cancellation1);
                                                    },
                                                    _configurationParameters,
                                                    _logger));

            // The ST function and function-block build-started handlers share the debugging view,
            // `_startBuildingST`, `_building` and the same launcher as the debug session.
            var stFunctionEventHandler = new StFunctionBuildingStartedEventHandler(debuggingSchemeView,
                                                                                    _startBuildingST,
                                                                                    _building,
                                                                                    _compilationTaskLauncher);

            var stFunctionBlockEventHandler = new StFunctionBlockBuildingStartedEventHandler(debuggingSchemeView,
                                                                                                _startBuildingST,
                                                                                                _building,
                                                                                                _compilationTaskLauncher);
            
            // The device is read once here, and that device is used to create the debugging
            // transport.
            var device = _view.Device;
            
            // The same token source goes both to `StartOnlineDebugPresenter` and to the launcher,
            // alongside the view, window and show-view dependency.
            var cancellation = new CancellationTokenSource();

            // Awaits the launcher call that runs `EnableOnlineDebugModeAsync`, replacing any task
            // it already holds, with the decorated view, settings, both build handlers and a
            // transport created for the device.
            await _compilationTaskLauncher.CancelPreviousTaskAndRunNext((() => 
                _onlineDebuggingService.EnableOnlineDebugModeAsync(debuggingSchemeView,
                                                                    _debuggingSettings, 
                                                                    stFunctionEventHandler,
                                                                    stFunctionBlockEventHandler,
                                                                    _debuggingTransportFactory.CreateByDevice(device),
                                                                    new StartOnlineDebugPresenter(
                                                                                            this._showStartOnlineDebugView,
                                                                                            ((IWindow)_view).Window,
                                                                                            cancellation),
                                                                    cancellation)), cancellation);
        }
    }
}
