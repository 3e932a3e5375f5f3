/*
 * Connects the project's device to the main form. It switches the active document view and its
 * variable panel, builds status-bar progress controls and commands, and opens device information
 * and ST usage panels. It builds parameter view models for dynamic container elements, updates
 * resource indicators after a compilation, chooses a build environment by container version and
 * writes the program to the connected device. `_currentDeviceDescription` is replaced in
 * `Handle(DeviceTargetWasDeployedEvent)` and read by most other members here, so calls made after
 * a deploy see the new device. Device polling through `_pollDeviceService` is stopped around
 * device operations and started again afterwards.
 */
using DomainTemplates;
using MVP;
using Nevron.Diagram;
using Nevron.UI;
using Nevron.UI.WinForm.Controls;
using Nevron.UI.WinForm.Docking;
using Jalmenex.DeviceContainersVer2;
using Jalmenex.DeviceContainersVer2.Services;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.General.Interfaces;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.ContainersVer2;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2.VariableTable;
using ProgramRelayFBD.ApplicationLayer.ControlSystemProject;
using ProgramRelayFBD.ApplicationLayer.Interfaces;
using ProgramRelayFBD.ApplicationLayer.ProjectSession;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.ApplicationLayer.Series200;
using ProgramRelayFBD.ApplicationLayer.ST;
using ProgramRelayFBD.ApplicationLayer.Simulation;
using ProgramRelayFBD.ApplicationLayer.VariablesTable;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.BuildingProject;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Events;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Master;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using ProgramRelayFBD.DomainLayer.ContainersVer2.ProjectSettings;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Services;
using ProgramRelayFBD.DomainLayer.Factories;
using ProgramRelayFBD.DomainLayer.Helper;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.DomainLayer.LibraryManager;
using ProgramRelayFBD.DomainLayer.Project;
using ProgramRelayFBD.DomainLayer.ST;
using ProgramRelayFBD.DomainLayer.VariableDescriptors.VariableReferences;
using ProgramRelayFBD.DomainLayer.VariablesTable;
using ProgramRelayFBD.Helper;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.DeviceSettings;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Master;
using ProgramRelayFBD.InfrastructureLayer.Adapters.DeviceDiscovery;
using ProgramRelayFBD.InfrastructureLayer.Adapters.UsagesPanel;
using ProgramRelayFBD.InfrastructureLayer.Adapters.VariableTable;
using ProgramRelayFBD.InfrastructureLayer.Adapters.VariablesTable;
using ProgramRelayFBD.InfrastructureLayer.ContainersVer2;
using ProgramRelayFBD.Presenters;
using ProgramRelayFBD.Properties;
using ProgramRelayFBD.SpecializedLibraries.TestableDocument;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using IContainer = Jalmenex.DeviceContainersVer2.IContainer;
using ProgramRelayFBD.Behaviors;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    public sealed partial class FormPresenter : BasePresenter<IFormView>,
        IConfigurationParameters, IPipeCommands, INotifyPropertyChanged,
        ISelectVariableService, IProjectSettingsFacade, IDeviceDescriptor,
        INetworkDevicesInfo, IProjectModifier, IShowingMessage, IMacroesLoader,
        IMainPresenter, ISchemeDocumentCollection, ISimulationController,
        IElementEditorPresenter, IDomainEventHandler<DeviceTargetWasDeployedEvent>,
        ILoadVisualizationModuleService
    {
        /// <summary>
        /// When this is null, `Handle` skips reloading visualization resources for a newly deployed
        /// target.
        /// </summary>
        private IModuleVisualization _moduleVisualization;

        /// <summary>
        /// The steps run in order: deactivate the old view, initialize the library against the new
        /// main view, make that view current, then rebind the variable panel, activate the view and
        /// notify the form state.
        /// </summary>
        internal void OnActiveDocumentChanged(IViewPanel activedPanel,
            LibraryPresenter libraryPresenter)
        {
            // `CurrentDocumentView` still holds the previous view here because it is only
            // reassigned below, so deactivation has to come first.
            var previousDocumentView = CurrentDocumentView as IActivatedView;
            if (previousDocumentView != null)
            {
                previousDocumentView.OnDeactivatedView();
            }

            try
            {
                libraryPresenter.InitializeLibrary(activedPanel.GetMainView());
            }
            catch (Exception error)
            {
                // A library initialization failure is shown to the user but not rethrown, so the
                // document switch still completes.
                ShowErrorMessageWithDetails(error);
            }

            var documentView = activedPanel.GetMainView();
            CurrentDocumentView = documentView;

            // Only a `DrawingDocument` carries `ManagerInfoVariables`; any other document resets
            // the panel so it does not keep the previous document's managers.
            if (documentView.Document is DrawingDocument projectDocument)
            {
                SetManagersToVariablePanel(projectDocument.ManagerInfoVariables);
            }
            else
            {
                ResetManagersToVariablePanel();
            }

            if (documentView is IActivatedView activatedView)
                activatedView.OnActivatedView();

            // This runs last, after the new view is current and activated, so the form state
            // reacts to the final state of the switch.
            MainFormState.OnActiveViewChanged(_view);
        }

        internal ProgressBarColor CreateProgressBarColor(string caption, int width,
            Action<Control> mouseMoveAction)
        {
            // The single-space text with `ShowText` enabled keeps the text area visible while the
            // bar has no message; the width is fixed because `AutoSize` is off.
            var progressBar = new ProgressBarColor
            {
                AutoSize = false,
                Margin = new Padding(0),
                Width = width,
                Dock = DockStyle.Fill,
                Properties =
                {
                    Text = " ",
                    ShowText = true
                },

                TooltipInfo =
                {
                    CaptionText = caption,
                    CaptionImage = Resources.Information_16,
                    FooterText = Resources.String293,
                    FooterImage = Resources.Attach_16
                }
            };

            // The lambda ignores sender and arguments and passes the captured bar itself, so the
            // callback always receives the control that raised the event.
            progressBar.MouseMove += (_, _) => mouseMoveAction(progressBar);

            return progressBar;
        }

        internal NCommand CreateProgressBasColorCommand(string text, Control panel, TypeStatusPanel panelType)
        {
            // `CloseMenuOnClick` is false so the menu stays open after a click; the
            // `StatusPanelState` tag pairs the panel with its type for whoever handles the
            // command.
            return new NCommand
            {
                Properties =
                {
                    Text = text,
                    CloseMenuOnClick = false,
                    Tag = new StatusPanelState(panel, panelType)
                }
            };
        }

        internal CheckDevicePasswordService CreateCheckDevicePasswordService()
        {
            // Each call builds a new service whose password factory is bound to the device the
            // view holds at that moment.
            return new CheckDevicePasswordService(_devicesPasswordRepository,
                new PresentationLayer.DevicePasswordFactory(_view.Device, this));
        }

        public Task BeginDiscoveringDevices(Action<DeviceDescription> successCallback = null)
        {
            // A null callback is passed through unchanged to the polling service.
            return _pollDeviceService.StartPollingDevices(successCallback);
        }

        public Task EndDiscoveringDevices()
        {
            return _pollDeviceService.StopPollingDevices();
        }

        /// <summary>
        /// Polling is stopped before the information reader is built and the panel is shown. The
        /// `finally` block restarts polling even if `showView` throws. Because `showView` is
        /// synchronous, polling resumes only after it returns.
        /// </summary>
        internal async Task ShowDeviceInformation(DeviceDescription connectedDescription, Device device,
            Action<InformationPresenter> showView)
        {
            await EndDiscoveringDevices();

            var informationPanelRepository = _deviceInformationReaderServiceFactory.CreateByConnectedDescription(
                connectedDescription, _view.GetProjectDocument(), _projectSettingsModelRepo, _deviceTargetRepo, device,
                _descriptionItemSerializer, _targetPathProvider);

            var informationPanelPresenter = new InformationPresenter(_view, informationPanelRepository);

            try
            {
                showView(informationPanelPresenter);
            }
            finally
            {
                await BeginDiscoveringDevices();
            }
        }

        public void CreateStFunction()
        {
            // A creation failure is shown with details instead of propagating to the caller.
            try
            {
                new CreateStFunctionService(_stContextProcessor, this)
                    .Create();
            }
            catch (Exception error)
            {
                ShowErrorMessageWithDetails(error);
            }
        }

        public void CreateStFunctionBlock()
        {
            try
            {
                new CreateFunctionBlockService(_stContextProcessor, this)
                    .Create();
            }
            catch (Exception error)
            {
                ShowErrorMessageWithDetails(error);
            }
        }

        /// <summary>
        /// Property objects that are not `IDynamicContainerProperty` are returned unchanged. For
        /// dynamic containers a new set of services is built on every call around the current
        /// device description and project settings, and the selected parameters are wrapped in a
        /// `ParametersViewModel`.
        /// </summary>
        public object SelectElement(ISelectableElement element)
        {
            var currentParametrs = element.GetSelectableElementProperty();
            var dynamicContainerProperty = currentParametrs as IDynamicContainerProperty;

            if (dynamicContainerProperty == null)
            {
                return currentParametrs;
            }

            var descriptionRepository = new DeviceDescriptionRepository(_currentDeviceDescription, _projectSettingsModelRepo);
            var changesData = new ContainerChangesModelRepository(_projectSettingsModelRepo);
            var findDescriptorSectionService = new FindDescriptorSectionService();
            var selectDynamicElementService = new SelectDynamicElementService(findDescriptorSectionService,
                _containerTemplateRepository, new FindParameterPropertyService(new FindPropertySectionService()),
                new TypeConverterProvider(), changesData, descriptionRepository, _projectSettingsModelRepo);

            var analyzeContainerChangesService = new AnalyzeContainerChangesService(changesData,
                _containerTemplateRepository, descriptionRepository, findDescriptorSectionService);

            var linkerDescriptionItemRepository = new LinkerDescriptionItemRepository(_descriptionItemRepository,
                _currentDeviceDescription.DeviceFamily as ContainersVer2System,
                Microsoft.Extensions.Options.Options.Create(new LinkerDescriptionItemRepositorySettings()));

            var saveContainerStoreModelsService = new SaveContainerStoreModelsService(changesData,
                linkerDescriptionItemRepository, _containerTemplateRepository,
                new FindNodeIndexService(), new FindNodeValueService(), descriptionRepository);


            // This stays null if `Select` throws `InvalidOperationException` or returns null, and
            // the view model is then built with null properties.
            IEnumerable<ParameterPropertyDescriptor> dynamicProperties = null;
            try
            {
                dynamicProperties = selectDynamicElementService.Select(dynamicContainerProperty,
                        _currentDeviceDescription.CodePage, element)
                    ?.Select(x => new ParameterPropertyDescriptor(x.Element, x.Container, x.FormattedProperty, x.CustomEditor));
            }
            catch (InvalidOperationException error)
            {
                // Only `InvalidOperationException` is reported here as a message box; any other
                // exception from the selection propagates to the caller.
                ShowMessage(error.Message, MessageBoxButtons.OK, JalmenexSystemImages.Error);
            }

            // This check comes after the selection, so a failure message may already have been
            // shown before `NotSupportedException` is thrown, and that exception is not caught
            // here.
            if (!(dynamicContainerProperty is IDynamicElementProperties dynamicElementProperties))
                throw new NotSupportedException();

            return new ParametersViewModel(dynamicProperties, dynamicElementProperties);
        }

        /// <summary>
        /// The refresh command is bound to the same function id and project document, so refreshing
        /// the panel repeats the same search. The services are constructed outside the try block,
        /// so exceptions from their constructors propagate.
        /// </summary>
        public void ShowStFunctionUsages(Guid stFunctionUId, IShowUsagesPanel showUsagesPanel,
            IContextMenuCommandFactory contextMenuCommandFactory)
        {
            var findUsagesService = new FindCalledProgramElementUsagesService(_stContextProcessor, this,
                _stFunctionRepo, _stFunctionBlockRepo, _editCalledProgramElementService);

            var showUsagesService = new ShowCalledProgramElementUsagesService(findUsagesService,
                _stFunctionRepo, _stFunctionBlockRepo);
            try
            {
                var presenter = new UsagesPanelPresenter(
                    _view,
                    showUsagesPanel,
                    new RefreshFunctionUsagesCommand(findUsagesService, stFunctionUId,
                        _view.GetProjectDocument(), _stFunctionRepo),
                    this,
                    contextMenuCommandFactory);

                showUsagesService.ShowFunctionUsageByUniqueId(stFunctionUId, _view.GetProjectDocument(), presenter);
            }
            catch(Exception error)
            {
                ShowErrorMessageWithDetails(error);
            }
        }

        /// <summary>
        /// This mirrors `ShowStFunctionUsages` but passes a function-block refresh command and a
        /// function-block show call, both backed by `_stFunctionBlockRepo`.
        /// </summary>
        public void ShowStFunctionBlockUsages(Guid stFunctionBlockUId, IShowUsagesPanel showUsagesPanel,
            IContextMenuCommandFactory contextMenuCommandFactory)
        {
            var findUsagesService = new FindCalledProgramElementUsagesService(_stContextProcessor, this, _stFunctionRepo,
                _stFunctionBlockRepo, _editCalledProgramElementService);

            var showUsagesService = new ShowCalledProgramElementUsagesService(findUsagesService, _stFunctionRepo, _stFunctionBlockRepo);

            try
            {
                var presenter = new UsagesPanelPresenter(
                    _view,
                    showUsagesPanel,
                    new RefreshFunctionBlockUsagesCommand(findUsagesService, stFunctionBlockUId,
                        _view.GetProjectDocument(), _stFunctionBlockRepo),
                    this,
                    contextMenuCommandFactory);

                showUsagesService.ShowFunctionBlockUsageByUniqueId(stFunctionBlockUId, _view.GetProjectDocument(), presenter);
            }
            catch (Exception error)
            {
                ShowErrorMessageWithDetails(error);
            }
        }

        /// <summary>
        /// Because the method is `async void`, this catch is the only handling for exceptions from
        /// the awaited handler; without it they would escape to the UI message loop.
        /// </summary>
        internal async void OnStatusPanelMessageHyperLinkClick(NHyperLinkEventArgs args,
            DomainLayer.Compilers.CompilerErrorData errorData)
        {
            try
            {
                await _hyperLinkClickedEventHandler.Handle(
                    new StatusPanelMessageHyperLinkClickedArgs(errorData, args.Url));
            }
            catch (Exception error)
            {
                ShowErrorMessageWithDetails(error);
            }
        }

        /// <summary>
        /// The description is replaced first so that subscribers to
        /// `ProjectDeviceDescriptionChanged` and the indicator reset both read the newly deployed
        /// device.
        /// </summary>
        public void Handle(DeviceTargetWasDeployedEvent ev)
        {
            _currentDeviceDescription = ev.Target.GetDeviceDescription();
            // The serializer's code page is synchronized with the new device before anything else
            // runs, so later serialization uses the deployed device's encoding.
            _descriptionItemSerializer.CodePage = _currentDeviceDescription.CodePage;

            ProjectDeviceDescriptionChanged?.Invoke(this, EventArgs.Empty);

            _statusPanelIndicatorsPresenter.InitializeIndicators(_currentDeviceDescription);

            // Visualization resources are reloaded only when a module is loaded and the new device
            // passes the `DeviceContainersVer2Specification`.
            if (_moduleVisualization != null)
            {
                if (new DomainLayer.ContainersVer2.Specifications.DeviceContainersVer2Specification().IsSatisfied(_currentDeviceDescription))
                {
                    _moduleVisualization.ReloadVisualizationResources();
                }
            }
        }

        private void ResetDeviceSettings()
        {
            // This clears every model held in the project settings repository.
            _projectSettingsModelRepo.Clear();
        }

        /// <summary>
        /// Both calculations receive `ev.Program`, and the indicator afterwards reads
        /// `ReservedSystemRetain` from its generator, so the two calculate calls must come before
        /// the update.
        /// </summary>
        private void CalculateSystemRetainSizeUsed(CompilationCompletedEvent ev)
        {
            var calculateService = new CalculateSystemRetainUsage();

            var variableInfoRepository = new ContainersVer2.VariableInfoRepository(
                new DomainLayer.VariableInfoRepository(ev.Variables));

            calculateService.CalculateByVariables(variableInfoRepository, ev.Program, _mappingParameterRepository);

            calculateService.CalculateByExtensionModules(_projectSettingsModelRepo.GetDeviceExtensionModels()
                .OfType<DeviceExtensionModel>(), ev.Program);

            _statusPanelIndicatorsPresenter.UpdateSystemRetainValueUsed(ev.Program.Generator.ReservedSystemRetain);
        }

        /// <summary>
        /// This follows the same pattern as the retain calculation, with one extra pass for the
        /// remote Modbus slave devices in the project settings. All three passes run before
        /// `ReservedSystemRam` is read.
        /// </summary>
        private void CalculateSystemRamSizeUsed(CompilationCompletedEvent ev)
        {

            var calculateService = new CalculateSystemRamUsage();

            var variableInfoRepository = new ContainersVer2.VariableInfoRepository(new
                DomainLayer.VariableInfoRepository(ev.Variables));

            calculateService.CalculateByVariables(variableInfoRepository, ev.Program, _mappingParameterRepository);

            calculateService.CalculateByExtensionModules(_projectSettingsModelRepo.GetDeviceExtensionModels()
                .OfType<DeviceExtensionModel>(), ev.Program);

            var remoteSlaveDeviceRepository = new RemoteSlaveDeviceRepository(_projectSettingsModelRepo);
            calculateService.CalculateByMasterModbus(remoteSlaveDeviceRepository, ev.Program);

            _statusPanelIndicatorsPresenter.UpdateSystemRamValueUsage(ev.Program.Generator.ReservedSystemRam);
        }

        /// <summary>
        /// Only variables that are `RemoteNetworkVariableInfo` and whose model is a
        /// `RemoteVariableModel` are passed to the request-count calculation; all other variables
        /// are skipped.
        /// </summary>
        private void CalculateMasterRequestCount(CompilationCompletedEvent ev)
        {
            var calculateService = new CalculateRequestCountService(_currentDeviceDescription);
            calculateService.Calculate(ev.Variables.OfType<RemoteNetworkVariableInfo>()
                .Select(item => item.VariableModel).OfType<RemoteVariableModel>());
        }

        private ManagerVariablesPresenter CreateManagerVariablesPresenter(
            IEnumerable<IVariablesTablePage> pages,
            BaseVariableInfo currentVariableInfo,
            string textNullablePage,
            IVariableManager variableManager,
            NetworkVariableExtensionPanelPresenter networkVariableExtensionPanelPresenter,
            ArrayVariableExtensionPanelPresenter arrayVariableExtensionPanelPresenter,
            ConfigVariablesViewModel configVariablesViewModel)
        {
            // One flag picks the rename service and also sets whether the network variable
            // extension panel is visible, so the two always agree.
            var isNetworkExtensionPanelSupport = MappingParameterSupportSpecification.Instance
                .IsSatisfied(_currentDeviceDescription);

            var calculateCatalogVariablesCountService = new CalculateCatalogVariablesCountService(variableManager.Catalog, variableManager);
            var changeVariableCatalogService = new ChangeVariableCatalogService(variableManager, variableManager.Catalog);

            IRenameCatalogSectionService renameService;
            if (!isNetworkExtensionPanelSupport)
            {
                var defaultRenameService = new RenameCatalogSectionService(variableManager.Catalog);
                renameService = defaultRenameService;
            }
            else
            {
                // The ContainersVer2 rename service is also given the mapping parameter
                // repository, a parameter path provider over the same catalog and the network
                // extension panel presenter; the default service gets only the catalog.
                var containersVer2RenameService = new ContainersVer2RenameCatalogSectionService(variableManager.Catalog,
                    _mappingParameterRepository, new VariableParameterPathProvider(variableManager.Catalog),
                    networkVariableExtensionPanelPresenter);

                renameService = containersVer2RenameService;
            }
            return new ManagerVariablesPresenter(pages, currentVariableInfo, textNullablePage,
                _mappingParameterRepository, variableManager, networkVariableExtensionPanelPresenter,
                arrayVariableExtensionPanelPresenter,
                new VariablesCatalogPresenter(variableManager,
                    calculateCatalogVariablesCountService, changeVariableCatalogService, renameService),
                    configVariablesViewModel)
            { IsNetworkVariableExtensionPanelVisible = isNetworkExtensionPanelSupport };
        }

        /// <summary>
        /// This is an iterator, so the handler is registered only when the caller enumerates the
        /// result. Disposing the returned `IDisposable` ends the registration, as the `using` in
        /// `StoreProgramToDeviceAsync` does for its own handler.
        /// </summary>
        private IEnumerable<IDisposable> RegisterSlaveDeviceChangeHandlers()
        {
            var variableReferenceSlaveDeviceRemovedEventHandler = new VariableReferenceFromSlaveDeviceRemovedEventHandler(
                    new RemoteSlaveDeviceRepository(_projectSettingsModelRepo));

            yield return DomainEvents.RegisterHandler<VariableReferenceFromSlaveDeviceRemovedEvent>(
                variableReferenceSlaveDeviceRemovedEventHandler.Handle);
        }

        private IEnumerable<IDisposable> RegisterVariableChangeHandlers(DrawingDocument projectDocument)
        {
            // Because this is an iterator, an unsupported container version raises
            // `NotSupportedException` on first enumeration, not at the call. Version 1 yields no
            // handlers.
            switch (_currentDeviceDescription.DeviceFamily.VersionContainers)
            {
                case 1:
                    yield break;
                case 2:
                    foreach (var item in this.RegisterVariableChangeContainersVer2Handlers(projectDocument))
                    {
                        yield return item;
                    }

                    break;
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// The work is synchronous: retain, then RAM, then the three visualization indicators, then
        /// master request counts.
        /// </summary>
        private Task HandleCompilationCompletedEvent(CompilationCompletedEvent ev)
        {
            CalculateSystemRetainSizeUsed(ev);
            CalculateSystemRamSizeUsed(ev);
            _statusPanelIndicatorsPresenter.UpdateVisualizationRamValueUsage(ev.Program.Generator.ReservedVisualizationRam);
            _statusPanelIndicatorsPresenter.UpdateVisualizationRomValueUsage(ev.Program.Generator.ReservedVisualizationRom);
            _statusPanelIndicatorsPresenter.UpdateVisualizationResourcesRomUsage(ev.Program.Generator.ReservedVisualizationResourcesRom);
            CalculateMasterRequestCount(ev);

            // A completed task is returned to satisfy the `Task` signature; the `false` value has
            // no meaning.
            return Task.FromResult(false);
        }

        private IBuildEnvironment CreateBuildEnvironment()
        {
            // The same record repository goes to the write service and to the external
            // environment, so both work with the same additional file records.
            var additionalFileRecordRepo = new AdditionalFileRecordRepository();

            // As a local function, the write service is only constructed in the version 2 branch,
            // using the view's device and connection at the moment the environment is created.
            IWriteCurrentProgramService CreateWriteCurrentProgramService()
            {
                return new WriteCurrentProgramService(_view.Device, _view.ConnectedDescription,
                    CreateCheckDevicePasswordService(),
                    new WriteFileByModbusService(_currentDeviceDescription),
                    additionalFileRecordRepo,
                    _runProgramBuilderFile,
                    new WaitForDeviceService(_view.Device, _taskDelayService),
                    this,
                    new WriteFileByScpService(_currentDeviceDescription, _scpConnection));
            }

            switch (_currentDeviceDescription.DeviceFamily.VersionContainers)
            {
                // Versions 0 and 1 share the default environment; any version above 2 throws
                // `NotSupportedException`.
                case 0:
                case 1:
                    return new DefaultBuildEnvironment(this, _view);
                case 2:
                    return _externalBuildingEnvironmentFactory.Create(
                        CreateWriteCurrentProgramService(),
                        additionalFileRecordRepo);
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Writing stops early with a message when no device is connected or the connected device
        /// differs from the project device. Otherwise polling is paused while the program and
        /// firmware are stored. If the store fired a unique-id modificator event on a document with
        /// no unsaved edits, the project is marked modified and saved.
        /// </summary>
        private async Task StoreProgramToDeviceAsync(IMessageStreamOut messageStreamOut,
            IProgrammingController programmingController, Action successCallback = null, CancellationToken token = default)
        {
            if (programmingController == null)
                throw new ArgumentNullException(nameof(programmingController));

            var connectedDescription = _view.ConnectedDescription;
            if (connectedDescription == null)
            {
                messageStreamOut.WriteMessage(Resources.String32);
                return;
            }

            // The static `Equals` call treats two null descriptions as equal and otherwise uses
            // the description's own equality.
            if (!Equals(connectedDescription, _currentDeviceDescription))
            {
                // Example: a project built for device "A" while "B" is connected gives a message
                // naming both, and nothing is written.
                messageStreamOut.WriteMessage(string.Format(Resources.ConnectedDeviceNotEqualsProjectDevice,
                    _currentDeviceDescription.Name, connectedDescription.Name));
                return;
            }

            await _pollDeviceService.StopPollingDevices().WithAggregatedExceptions();
            var isUniqueIdModificatorStored = false;
            try
            {
                // The handler lives only for the duration of the store, so only events raised
                // during this write set the flag.
                using (DomainEvents.RegisterHandler<VariableUniqueIdModificatorStoredEvent>(_ => isUniqueIdModificatorStored = true))
                    await StoreProgramWithFirmwareUpdateToDeviceAsync(messageStreamOut, programmingController,
                            successCallback)
                        .WithAggregatedExceptions();
            }
            finally
            {
                // Restarting polling is not awaited and happens even when the store throws.
                _pollDeviceService.StartPollingDevices();
            }

            // This runs only after a successful store; a project with no scheme document throws
            // `InvalidOperationException` here.
            var projectDocument = GetSchemeDocuments().FirstOrDefault() ?? throw new InvalidOperationException();
            // A document that already has unsaved edits is left as it is; only a document that was
            // clean before the store is marked modified and saved.
            if (!projectDocument.IsModified && isUniqueIdModificatorStored)
            {
                projectDocument.IsModified = true;
                await _serializationPresenter.SaveProject(projectDocument).WithAggregatedExceptions();
            }
        }
    }
}
