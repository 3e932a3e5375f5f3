/*
 * Ties the project's target device to the main form: it keeps the current device description,
 * replaces it when a deployed-target event arrives, and uses it to choose the build environment,
 * the variable-change handlers and the property editors for dynamic container elements. Operations
 * that talk to the device, such as reading device information or storing the program, stop
 * background polling first and restart it in a finally block. Parameter editing and ST usage
 * searches build a short-lived group of services on each call. After compilation, a handler
 * registered only for container version 2 updates the status-panel memory and request indicators.
 * Many members read the current description with the null-forgiving operator, so they expect
 * Handle to have run first.
 */
using CommandProcessor;
using DomainTemplates;
using MVP;
using Microsoft.Extensions.Options;
using Nevron.Diagram;
using Nevron.UI;
using Nevron.UI.WinForm.Controls;
using Nevron.UI.WinForm.Docking;
using Jalmenex.ControlLibrary;
using Jalmenex.DeviceContainersVer2;
using Jalmenex.DeviceContainersVer2.Services;
using Jalmenex.DeviceContainersVer2.Template;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.General.Interfaces;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.ContainersVer2;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2.Builder;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2.Master;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2.VariableTable;
using ProgramRelayFBD.ApplicationLayer.Interfaces;
using ProgramRelayFBD.ApplicationLayer.ProjectSession;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.ApplicationLayer.Series200;
using ProgramRelayFBD.ApplicationLayer.ST;
using ProgramRelayFBD.ApplicationLayer.VariablesTable;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Compilers;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Events;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Master;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Services;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Specifications;
using ProgramRelayFBD.DomainLayer.Events;
using ProgramRelayFBD.DomainLayer.Factories;
using ProgramRelayFBD.DomainLayer.Helper;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.DomainLayer.Project;
using ProgramRelayFBD.DomainLayer.ST;
using ProgramRelayFBD.DomainLayer.VariableDescriptors;
using ProgramRelayFBD.DomainLayer.VariableDescriptors.VariableReferences;
using ProgramRelayFBD.Helper;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.DeviceSettings;
using ProgramRelayFBD.InfrastructureLayer.Adapters.DeviceDiscovery;
using ProgramRelayFBD.InfrastructureLayer.Adapters.MainFormStates;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ST;
using ProgramRelayFBD.InfrastructureLayer.Adapters.UsagesPanel;
using ProgramRelayFBD.InfrastructureLayer.Adapters.VariablesTable;
using ProgramRelayFBD.InfrastructureLayer.Adapters.VariableTable;
using ProgramRelayFBD.InfrastructureLayer.ContainersVer2;
using ProgramRelayFBD.Presenters;
using ProgramRelayFBD.PresentationLayer;
using ProgramRelayFBD.Properties;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using AutoSizeMode = System.Windows.Forms.AutoSizeMode;
using IDataObject = System.Windows.IDataObject;
using System.Text.Json;
using System.ComponentModel.Composition;
using System.Collections.Concurrent;
using System.Xml.Serialization;
using Application = System.Windows.Forms.Application;
using CalledProgramElement = ProgramRelayFBD.DomainLayer.ST.CalledProgramElement;
using Device = ProgramRelayFBD.Device;
using ST = ProgramRelayFBD.DomainLayer.ST;
using DeviceExtensionModel = ProgramRelayFBD.DomainLayer.ContainersVer2.Model.DeviceExtensionModel;
using ProgramRelayFBD.ApplicationLayer.Simulation;
using MessageBoxButton = System.Windows.MessageBoxButton;
using MessageBoxResult = System.Windows.MessageBoxResult;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Master;
using ProgramRelayFBD.InfrastructureLayer.SchemeEditor;
using Timer = System.Windows.Forms.Timer;
using ProgramRelayFBD.Behaviors;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    public sealed partial class FormPresenter : BasePresenter<IFormView>, IConfigurationParameters, IPipeCommands,
            INotifyPropertyChanged,
            ISelectVariableService, IProjectSettingsFacade, IDeviceDescriptor, INetworkDevicesInfo, IProjectModifier,
            IShowingMessage, IMacroesLoader, IMainPresenter, ISchemeDocumentCollection, ISimulationController,
            IElementEditorPresenter, DomainTemplates.IDomainEventHandler<DeviceTargetWasDeployedEvent>, ILoadVisualizationModuleService
    {
        /// <summary>
        /// Visualization module whose resources Handle reloads after a deploy; Handle skips the
        /// reload while this is null.
        /// </summary>
        private IModuleVisualization _moduleVisualization;
        private readonly IProjectSettingsModelRepository _projectSettingsModelRepo;
        /// <summary>
        /// Device description of the project's deployed target, replaced in Handle. SelectElement,
        /// CreateBuildEnvironment, RegisterVariableChangeHandlers and CalculateMasterRequestCount
        /// dereference it with the null-forgiving operator.
        /// </summary>
        private DeviceDescription? _currentDeviceDescription;
        private readonly SerializationPresenter _serializationPresenter;
        private readonly IDeviceTargetRepository _deviceTargetRepo;
        private readonly StatusPanelIndicatorsPresenter _statusPanelIndicatorsPresenter;
        private readonly ICommandProcessor _stContextProcessor;
        private readonly IMappingParameterRepository _mappingParameterRepository;
        private readonly IDevicesPasswordRepository _devicesPasswordRepository;
        /// <summary>
        /// Background device polling, which ShowDeviceInformation and StoreProgramToDeviceAsync
        /// stop before they use the device and restart afterwards.
        /// </summary>
        private readonly PollDeviceService _pollDeviceService;
        private readonly ExternalBuildingEnvironmentFactory _externalBuildingEnvironmentFactory;
        private readonly IFunctionRepository _stFunctionRepo;
        private readonly IContainerTemplateRepository _containerTemplateRepository;
        private readonly IDescriptionItemRepository _descriptionItemRepository;
        private readonly ITaskDelayService _taskDelayService;
        private readonly IRunProgramBuilderFile _runProgramBuilderFile;
        private readonly IFunctionBlockRepository _stFunctionBlockRepo;
        /// <summary>
        /// Assigned in JoinStContext. The usage-search services in ShowStFunctionUsages and
        /// ShowStFunctionBlockUsages read this field as it stands when they are built, so before
        /// JoinStContext they receive null.
        /// </summary>
        private IEditCalledProgramElementService _editCalledProgramElementService = null!;
        private readonly StatusPanelMessageHyperLinkClickedEventHandler _hyperLinkClickedEventHandler;
        /// <summary>
        /// Handle keeps this serializer's CodePage in step with the current device description.
        /// </summary>
        private readonly DescriptionItemSerializer _descriptionItemSerializer;
        private readonly ITargetPathProvider _targetPathProvider;
        private readonly IDeviceInformationReaderServiceFactory _deviceInformationReaderServiceFactory;

        /// <summary>
        /// Exposes the form state that OnActiveDocumentChanged notifies after every switch of the
        /// active document.
        /// </summary>
        public BaseMainFormState MainFormState => _mainFormState;
        
        #region Classes and methods of this partial class
        /// <summary>
        /// Switches the active document in a fixed order: deactivate the old view, load the library
        /// for the new panel, record the new view, rebind the variables panel, activate the new
        /// view, then notify the form state.
        /// </summary>
        internal void OnActiveDocumentChanged(IViewPanel activedPanel, LibraryPresenter libraryPresenter)
        {
            // This must run before CurrentDocumentView is overwritten below, because afterwards
            // the previous view can no longer be reached.
            if (CurrentDocumentView is IActivatedView activated)
            {
                activated.OnDeactivatedView();
            }

            // A failure while loading the library is shown to the user and swallowed, so the
            // switch to the new document still completes.
            try
            {
                libraryPresenter.InitializeLibrary(activedPanel.GetMainView());
            }
            catch (Exception ex)
            {
                ShowErrorMessageWithDetails(ex);
            }
            var mainView = activedPanel.GetMainView();
            CurrentDocumentView = mainView;

            // Only drawing documents carry variable managers. Any other document resets the panel
            // so it does not go on showing the previous document's variables.
            if (mainView.Document is DrawingDocument document)
            {
                SetManagersToVariablePanel(document.ManagerInfoVariables);
            }
            else
            {
                ResetManagersToVariablePanel();
            }

            if (mainView is IActivatedView activatedView)
            {
                activatedView.OnActivatedView();
            }
            // The form state is told last, when the current view and the variables panel already
            // reflect the new document.
            MainFormState.OnActiveViewChanged(_view);
        }

        /// <summary>
        /// Builds a status-panel progress bar of fixed width that fills its cell, with a caption
        /// tooltip. The mouse-move callback receives the bar itself, so one callback can serve
        /// several indicators.
        /// </summary>
        internal ProgressBarColor CreateProgressBarColor(string caption, int width, Action<Control> mouseMoveAction)
        {
            var progressBar = new ProgressBarColor
            {
                AutoSize = false,
                Margin = new Padding(0),
                Width = width,
                Dock = System.Windows.Forms.DockStyle.Fill,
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

            // The lambda ignores the sender and captures progressBar, handing the callback the
            // exact control that raised the event.
            progressBar.MouseMove += (_, _) => mouseMoveAction(progressBar);
            
            return progressBar;
        }

        /// <summary>
        /// Builds a menu command whose Tag holds a StatusPanelState pairing the panel with its
        /// status-panel type. CloseMenuOnClick is false, so the menu stays open after the command
        /// is clicked.
        /// </summary>
        internal NCommand CreateProgressBasColorCommand(string text, Control panel, TypeStatusPanel panelType)
        {
            var indicatorPanelState = new StatusPanelState(panel, panelType);
            var cmd = new NCommand
            {
                Properties =
                {
                    Text = text,
                    CloseMenuOnClick = false,
                    Tag = indicatorPanelState
                }
            };

            return cmd;
        }

        /// <summary>
        /// A new password-check service is built on each call, bound to the view's current Device
        /// and to this presenter through the password factory.
        /// </summary>
        internal CheckDevicePasswordService CreateCheckDevicePasswordService()
        {
            return new CheckDevicePasswordService(_devicesPasswordRepository,
                new DevicePasswordFactory(_view.Device, this));
        }

        /// <summary>
        /// Starts device polling. The optional callback is passed on to the polling service, and
        /// null means no callback.
        /// </summary>
        public Task BeginDiscoveringDevices(Action<DeviceDescription?>? successCallback = null)
        {
            return _pollDeviceService.StartPollingDevices(successCallback);
        }

        public Task EndDiscoveringDevices()
        {
            return _pollDeviceService.StopPollingDevices();
        }
        
        /// <summary>
        /// Stops polling and waits for it to end, builds a reader for the connected device and
        /// hands an InformationPresenter to showView. The finally block restarts polling even if
        /// the reader factory or showView throws. Polling resumes only after showView returns.
        /// </summary>
        internal async Task ShowDeviceInformation(DeviceDescription? connectedDescription, Device device, Action<InformationPresenter> showView)
        {
            await EndDiscoveringDevices();
            
            try
            {
                var readService = _deviceInformationReaderServiceFactory.CreateByConnectedDescription(connectedDescription, _view.GetProjectDocument(), 
                    _projectSettingsModelRepo, _deviceTargetRepo, device, _descriptionItemSerializer, _targetPathProvider);
                var informationPresenter = new InformationPresenter(_view, readService);
                showView(informationPresenter);
            }
            finally
            {
                await BeginDiscoveringDevices();   
            }
        }

        /// <summary>
        /// Exceptions from creating the function are shown in a detailed error message and are not
        /// passed to the caller.
        /// </summary>
        public void CreateStFunction()
        {
            try
            {
                new CreateStFunctionService(_stContextProcessor, this).Create();
            }
            catch (Exception e)
            {
                ShowErrorMessageWithDetails(e);
            }
        }
        
        /// <summary>
        /// Same handling as CreateStFunction, applied to function blocks.
        /// </summary>
        public void CreateStFunctionBlock()
        {
            try
            {
                new CreateFunctionBlockService(_stContextProcessor, this).Create();
            }
            catch (Exception e)
            {
                ShowErrorMessageWithDetails(e);
            }
        }

        /// <summary>
        /// Joins the ST module to the program: its editors open on tabs after the password check,
        /// the logic processor it is handed answers it, and its events reach the repositories, the
        /// library and the tabs until the returned registration is disposed.
        /// </summary>
        internal IDisposable JoinStContext(Details.DI_Inject_Modules.StContextProcessorProxy stContextProcessorProxy,
            ICheckProgramElementPasswordService checkPasswordService)
        {
            // The field is assigned first because both the simulation-mode service below and the
            // NavigateService passed to the event handler use it.
            _editCalledProgramElementService = new EditCalledProgramElementService(_stContextProcessor, this, _stFunctionRepo,
                _stFunctionBlockRepo, _view.Window, checkPasswordService);
            // The proxy's logic processor is replaced here, so later logic commands sent through
            // the proxy reach this new StLogicCommandProcessor.
            stContextProcessorProxy.LogicCommandProcessor = new StLogicCommandProcessor(
                new ApplicationLayer.ST.Simulation.SwitchToSimulationModeService(_editCalledProgramElementService, this));

            // One date-time provider is shared by the function and function-block add services.
            var dateTimeProvider = new Details.DateTimeProvider();
            var metaData = _eventAggregator.RegisterHandler(new MetaDataEventHandler(new AddFunctionMetaDataService(_functionMetaDataRepo),
                new AddFunctionBlockMetaDataService(_functionBlockMetaDataRepo)));
            var events = _eventAggregator.RegisterHandler(new StContextEventHandler(_stFunctionRepo, _stFunctionBlockRepo,
                _view.LibraryPresenter, this, new NavigateService(_editCalledProgramElementService, _stContextProcessor, this),
                new AddFunctionService(_stFunctionRepo, dateTimeProvider, new SystemFunctionRepository()),
                new AddFunctionBlockService(_stFunctionBlockRepo, _standardFunctionBlockRepo, dateTimeProvider),
                _functionMetaDataRepo, _functionBlockMetaDataRepo));
            // Disposing the result removes both event registrations. The field and the proxy
            // assignment made above are left in place.
            return new EventRegistrationRemover(() =>
            {
                metaData.Dispose();
                events.Dispose();
            });
        }

        /// <summary>
        /// Returns the element's property object unchanged unless it is a dynamic container
        /// property. In that case it builds a ParametersViewModel whose descriptors share one
        /// change repository, device description repository and section finder, so analysing and
        /// saving work on the same change model.
        /// </summary>
        public object SelectElement(ISelectableElement element)
        {
            var elementProperty = element.GetSelectableElementProperty();

            if (elementProperty is not IDynamicContainerProperty dynamicContainerProperty)
            {
                return elementProperty;
            }

            var deviceDescriptionRepo = new DeviceDescriptionRepository(_currentDeviceDescription, _projectSettingsModelRepo);
            var containerChangesRepo = new ContainerChangesModelRepository(_projectSettingsModelRepo);
            var findSectionService = new FindDescriptorSectionService();
            var selectService = new SelectDynamicElementService(findSectionService, _containerTemplateRepository,
                new FindParameterPropertyService(new FindPropertySectionService()), new TypeConverterProvider(), containerChangesRepo, deviceDescriptionRepo, _projectSettingsModelRepo); 

            var analyzeService = new AnalyzeContainerChangesService(containerChangesRepo, _containerTemplateRepository,
                deviceDescriptionRepo, findSectionService); 
            // The linker repository uses default settings and receives the device family cast to
            // ContainersVer2System with the as operator.
            var linkerDescriptionItemRepo = new LinkerDescriptionItemRepository(_descriptionItemRepository,
                _currentDeviceDescription!.DeviceFamily as ContainersVer2System, Options.Create(new LinkerDescriptionItemRepositorySettings())); 
            var storeService =
                new SaveContainerStoreModelsService(containerChangesRepo, linkerDescriptionItemRepo, _containerTemplateRepository,
                    new DomainLayer.ContainersVer2.Services.FindNodeIndexService(),
                    new FindNodeValueService(), deviceDescriptionRepo); 

            IEnumerable<DynamicPropertyData>? propertyDatas = null;
            // An InvalidOperationException from Select is shown as an error message box.
            // propertyDatas then stays null, so the view model below receives null descriptors.
            // Any other exception propagates to the caller.
            try
            {
                propertyDatas = selectService.Select(dynamicContainerProperty, _currentDeviceDescription.CodePage, element);
            }
            catch (InvalidOperationException e)
            {
                ShowMessage(e.Message, MessageBoxButtons.OK, JalmenexSystemImages.Error);
            }
            // LINQ Select is deferred, so descriptors are created only when the view model
            // enumerates them. Every descriptor shares the same analyze and store services.
            var parameterPropertyDescriptors = propertyDatas?.Select(item =>
                CreateParameterPropertyDescriptor(item, analyzeService, storeService, element));

            // This check runs after the services above are built and Select has been called. A
            // dynamic property that does not also implement IDynamicElementProperties throws here.
            if (dynamicContainerProperty is not IDynamicElementProperties dynamicElementProperties)
            {
                throw new NotSupportedException();
            }

            return new ParametersViewModel(parameterPropertyDescriptors, dynamicElementProperties);
        }
        
        /// <summary>
        /// Wraps one parameter as a property-grid descriptor. RefreshProperties.All makes the grid
        /// query every property again after this one changes, and the read-only flag, converters
        /// and min/max limits come from the property data.
        /// </summary>
        private ParameterPropertyDescriptor CreateParameterPropertyDescriptor(DynamicPropertyData item,
            AnalyzeContainerChangesService analyzeContainerChangesService,
            SaveContainerStoreModelsService saveContainerStoreModelsService,
            ISelectableElement element)
        {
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
                CreateParameterValueChangedHandler(item, analyzeContainerChangesService,
                    saveContainerStoreModelsService, element));
        }

        /// <summary>
        /// The change handler is bound to the parameter's device instance, container name and
        /// input/output description. The explicit cast throws InvalidCastException if the element
        /// is not an IDynamicElement.
        /// </summary>
        private ParameterValueChangedHandler CreateParameterValueChangedHandler(DynamicPropertyData data,
            AnalyzeContainerChangesService analyzeContainerChangesService,
            SaveContainerStoreModelsService saveContainerStoreModelsService,
            ISelectableElement element)
        {
            return new ParameterValueChangedHandler(data.DeviceInstanceUId, analyzeContainerChangesService,
                data.ContainerName, saveContainerStoreModelsService, this, (IDynamicElement)element,
                data.InputOutputDescription);
        }

        /// <summary>
        /// Builds the usage-search services for each call and opens a usages panel. Its refresh
        /// command keeps the function id, the project document and the function repository, so the
        /// panel can run the search again later. Errors raised inside the try block are shown, not
        /// thrown.
        /// </summary>
        public void ShowStFunctionUsages(Guid stFunctionUId, IShowUsagesPanel showUsagesPanel, IContextMenuCommandFactory contextMenuCommandFactory)
        {
            var calledProgramElementUsagesService = new FindCalledProgramElementUsagesService(_stContextProcessor, this, _stFunctionRepo, _stFunctionBlockRepo, _editCalledProgramElementService);
            var showCalledProgramElementUsagesService = new ShowCalledProgramElementUsagesService(calledProgramElementUsagesService, _stFunctionRepo, _stFunctionBlockRepo);

            try
            {
                var presenter = new UsagesPanelPresenter(_view, showUsagesPanel, new RefreshFunctionUsagesCommand(
                    calledProgramElementUsagesService, stFunctionUId,  _view.GetProjectDocument(), _stFunctionRepo), this, contextMenuCommandFactory);
                showCalledProgramElementUsagesService.ShowFunctionUsageByUniqueId(stFunctionUId, _view.GetProjectDocument(), presenter);
            }
            catch (Exception e)
            {
                ShowErrorMessageWithDetails(e);
            }
        }

        /// <summary>
        /// Same flow as ShowStFunctionUsages, but it uses the function-block refresh command,
        /// repository and lookup.
        /// </summary>
        public void ShowStFunctionBlockUsages(Guid stFunctionBlockUId, IShowUsagesPanel showUsagesPanel, IContextMenuCommandFactory contextMenuCommandFactory)
        {
            var calledProgramElementUsagesService = new FindCalledProgramElementUsagesService(_stContextProcessor, this, _stFunctionRepo, _stFunctionBlockRepo, _editCalledProgramElementService);
            var showCalledProgramElementUsagesService = new ShowCalledProgramElementUsagesService(calledProgramElementUsagesService, _stFunctionRepo, _stFunctionBlockRepo);

            try
            {
                var presenter = new UsagesPanelPresenter(_view, showUsagesPanel, new RefreshFunctionBlockUsagesCommand(
                    calledProgramElementUsagesService, stFunctionBlockUId, _view.GetProjectDocument(), _stFunctionBlockRepo), this, contextMenuCommandFactory);
                showCalledProgramElementUsagesService.ShowFunctionBlockUsageByUniqueId(stFunctionBlockUId, _view.GetProjectDocument(), presenter);
            }
            catch (Exception e)
            {
                ShowErrorMessageWithDetails(e);
            }
        }

        /// <summary>
        /// This method is async void, so callers cannot await it or observe its exceptions. All
        /// errors from the handler are therefore caught and shown here.
        /// </summary>
        internal async void OnStatusPanelMessageHyperLinkClick(NHyperLinkEventArgs args, CompilerErrorData errorData)
        {
            try
            {
                await _hyperLinkClickedEventHandler.Handle(new StatusPanelMessageHyperLinkClickedArgs(errorData, args.Url));
            }
            catch (Exception e)
            {
                ShowErrorMessageWithDetails(e);
            }
        }

        /// <summary>
        /// Handles a deployed target. The description and the serializer code page are updated
        /// before ProjectDeviceDescriptionChanged is raised, so subscribers already see the new
        /// device. The indicators are then reset for it, and visualization resources are reloaded
        /// only when a module is loaded and the device meets the container version 2 specification.
        /// </summary>
        public void Handle(DeviceTargetWasDeployedEvent ev)
        {
            _currentDeviceDescription = ev.Target.GetDeviceDescription();
            _descriptionItemSerializer.CodePage = _currentDeviceDescription.CodePage;
            ProjectDeviceDescriptionChanged?.Invoke(this, EventArgs.Empty);

            _statusPanelIndicatorsPresenter.InitializeIndicators(_currentDeviceDescription);
            
            if (_moduleVisualization != null && (new DeviceContainersVer2Specification().IsSatisfied(_currentDeviceDescription)))
            {
                _moduleVisualization.ReloadVisualizationResources();
            }
        }

        /// <summary>
        /// Clears the project's device settings models from the settings repository.
        /// </summary>
        private void ResetDeviceSettings()
        {
            _projectSettingsModelRepo.Clear();
        }

        /// <summary>
        /// Counts retain memory from the compiled variables together with their mapping parameters,
        /// then from device extension modules. Both steps receive ev.Program, and the indicator
        /// then shows the program generator's ReservedSystemRetain once both have run.
        /// </summary>
        private void CalculateSystemRetainSizeUsed(CompilationCompletedEvent ev)
        {
            var calculateService = new CalculateSystemRetainUsage();
            // The event's variable list is wrapped in the domain repository and then in the
            // container version 2 adapter that the calculator expects.
            var varInfoRepo = new ContainersVer2.VariableInfoRepository(new DomainLayer.VariableInfoRepository(ev.Variables));
            calculateService.CalculateByVariables(varInfoRepo, ev.Program, _mappingParameterRepository);

            // OfType keeps only DeviceExtensionModel entries. Any other extension model type is
            // left out of the count.
            var devicesExtensionModels = _projectSettingsModelRepo.GetDeviceExtensionModels().OfType<DeviceExtensionModel>();
            calculateService.CalculateByExtensionModules(devicesExtensionModels, ev.Program);
            
            _statusPanelIndicatorsPresenter.UpdateSystemRetainValueUsed(ev.Program.Generator.ReservedSystemRetain);
        }

        /// <summary>
        /// Same sequence as the retain calculation, with an extra step for remote Modbus slave
        /// devices before ReservedSystemRam is shown.
        /// </summary>
        private void CalculateSystemRamSizeUsed(CompilationCompletedEvent ev)
        {
            var calculateService = new CalculateSystemRamUsage();
            var varInfoRepo = new ContainersVer2.VariableInfoRepository(new DomainLayer.VariableInfoRepository(ev.Variables));
            calculateService.CalculateByVariables(varInfoRepo, ev.Program, _mappingParameterRepository);

            var devicesExtensionModels = _projectSettingsModelRepo.GetDeviceExtensionModels().OfType<DeviceExtensionModel>();
            calculateService.CalculateByExtensionModules(devicesExtensionModels, ev.Program);
            
            var remoteSlaveDeviceRepo = new RemoteSlaveDeviceRepository(_projectSettingsModelRepo);
            calculateService.CalculateByMasterModbus(remoteSlaveDeviceRepo, ev.Program);
            
            _statusPanelIndicatorsPresenter.UpdateSystemRamValueUsage(ev.Program.Generator.ReservedSystemRam);
        }

        /// <summary>
        /// Selects remote network variables from the compiled variables, takes their variable
        /// models and passes on only those that are RemoteVariableModel. The calculation is bound
        /// to the current device description.
        /// </summary>
        private void CalculateMasterRequestCount(CompilationCompletedEvent ev)
        {
            var calculateService = new CalculateRequestCountService(_currentDeviceDescription!);
            var remoteNetworkVariableInfos = ev.Variables.OfType<RemoteNetworkVariableInfo>().Select(item => item.VariableModel);
            calculateService.Calculate(remoteNetworkVariableInfos.OfType<RemoteVariableModel>());
        }

        /// <summary>
        /// Mapping-parameter support on the current device decides two things: whether the
        /// network-variable panel is visible and which rename service is used. The container
        /// version 2 rename service also receives the mapping parameters, a parameter path provider
        /// and the network panel presenter. The plain service works only on the catalog.
        /// </summary>
        private ManagerVariablesPresenter CreateManagerVariablesPresenter(IEnumerable<IVariablesTablePage> pages, BaseVariableInfo? currentVariableInfo, 
            string textNullablePage, IVariableManager variableManager, 
            NetworkVariableExtensionPanelPresenter networkVariableExtensionPanelPresenter, 
            ArrayVariableExtensionPanelPresenter arrayVariableExtensionPanelPresenter, 
            ConfigVariablesViewModel configVariablesViewModel)
        {
            var isNetworkVariableExtensionPanelVisible =
                MappingParameterSupportSpecification.Instance.IsSatisfied(_currentDeviceDescription);

            var calculateCatalogVariablesCountService =
                new CalculateCatalogVariablesCountService(variableManager.Catalog, variableManager);
            var changeVariableCatalogService =
                new ChangeVariableCatalogService(variableManager, variableManager.Catalog);
            IRenameCatalogSectionService renameCatalogSectionService = isNetworkVariableExtensionPanelVisible
                ? new ContainersVer2RenameCatalogSectionService(variableManager.Catalog, _mappingParameterRepository,
                    new VariableParameterPathProvider(variableManager.Catalog), networkVariableExtensionPanelPresenter)
                : new RenameCatalogSectionService(variableManager.Catalog);

            var catalogPresenter = new VariablesCatalogPresenter(variableManager, calculateCatalogVariablesCountService, changeVariableCatalogService,
                renameCatalogSectionService);
            var managerPresenter = new ManagerVariablesPresenter(
                pages, 
                currentVariableInfo, textNullablePage,
                _mappingParameterRepository, variableManager,
                networkVariableExtensionPanelPresenter,
                arrayVariableExtensionPanelPresenter,
                catalogPresenter,
                configVariablesViewModel)
            {
                IsNetworkVariableExtensionPanelVisible = isNetworkVariableExtensionPanelVisible,
            };
            return managerPresenter;
        }

        /// <summary>
        /// This is an iterator, so the handler is registered only when the sequence is enumerated.
        /// It yields exactly one registration, which the caller disposes to unregister.
        /// </summary>
        private IEnumerable<IDisposable> RegisterSlaveDeviceChangeHandlers()
        {
            var removeVariableRefFromRemoteSlaveDeviceHandler = new VariableReferenceFromSlaveDeviceRemovedEventHandler(new RemoteSlaveDeviceRepository(_projectSettingsModelRepo)); 
            yield return DomainEvents.RegisterHandler<VariableReferenceFromSlaveDeviceRemovedEvent>(
                removeVariableRefFromRemoteSlaveDeviceHandler.Handle);
        }

        /// <summary>
        /// The version switch runs eagerly, and an unknown container version throws at once.
        /// Versions 0 and 1 register nothing. Version 2 returns an iterator, so its compilation
        /// handler is registered only when the result is enumerated.
        /// </summary>
        private IEnumerable<IDisposable> RegisterVariableChangeHandlers(DrawingDocument projectDocument)
        {
            switch (_currentDeviceDescription!.DeviceFamily.VersionContainers)
            {
                case 0:
                case 1:
                    return RegisterSeries200VariablesChangeHandlers();
                case 2:
                    return RegisterContainersVer2VariablesChangeHandlers();
            }

            throw new NotSupportedException();

            IEnumerable<IDisposable> RegisterSeries200VariablesChangeHandlers()
            {
                return Enumerable.Empty<IDisposable>();
            }

            IEnumerable<IDisposable> RegisterContainersVer2VariablesChangeHandlers()
            {
                yield return DomainEvents.RegisterAsyncHandler<CompilationCompletedEvent>(HandleCompilationCompletedEvent);
            }
        }

        /// <summary>
        /// Does all its work synchronously and returns a completed task. It updates retain, then
        /// RAM, then the three visualization memory indicators, and finally the master request
        /// count.
        /// </summary>
        private Task HandleCompilationCompletedEvent(CompilationCompletedEvent ev)
        {
            CalculateSystemRetainSizeUsed(ev);
            CalculateSystemRamSizeUsed(ev);

            _statusPanelIndicatorsPresenter.UpdateVisualizationRamValueUsage(ev.Program.Generator.ReservedVisualizationRam);
            _statusPanelIndicatorsPresenter.UpdateVisualizationRomValueUsage(ev.Program.Generator.ReservedVisualizationRom);
            _statusPanelIndicatorsPresenter.UpdateVisualizationResourcesRomUsage(ev.Program.Generator.ReservedVisualizationResourcesRom);
            CalculateMasterRequestCount(ev);

            // A completed Task<bool> serves as the non-generic Task the async handler signature
            // needs.
            return Task.FromResult(false);
        }


        /// <summary>
        /// The additional-file record repository is shared by the program writer and the external
        /// build environment, so both see the same records. The local writer factory is called only
        /// for container version 2.
        /// </summary>
        private IBuildEnvironment CreateBuildEnvironment()
        {
            var additionalFileRecordRepo = new AdditionalFileRecordRepository();

            IWriteCurrentProgramService CreateWriteCurrentProgramService()
            {
                return new WriteCurrentProgramService(_view.Device,
                    _view.ConnectedDescription, CreateCheckDevicePasswordService(),
                    new WriteFileByModbusService(_currentDeviceDescription),
                    additionalFileRecordRepo,
                    _runProgramBuilderFile,
                    new WaitForDeviceService(_view.Device, _taskDelayService), this,
                    new WriteFileByScpService(_currentDeviceDescription, _scpConnection));
                
            }

            // Versions 0 and 1 use the default environment built on this presenter and the view.
            // Version 2 uses the external factory, and any other version throws
            // NotSupportedException.
            return _currentDeviceDescription!.DeviceFamily.VersionContainers switch
            {
                0 or 1 => new DefaultBuildEnvironment(this, _view),
                2 => _externalBuildingEnvironmentFactory.Create(CreateWriteCurrentProgramService(), additionalFileRecordRepo),
                _ => throw new NotSupportedException()
            };
        }

        /// <summary>
        /// Stores the program only when a device is connected and its description equals the
        /// project's. Either failed check writes a message to the stream and returns without error.
        /// Polling is stopped during the store and restarted in finally.
        /// </summary>
        private async Task StoreProgramToDeviceAsync(IMessageStreamOut messageStreamOut, IProgrammingController programmingController, Action? successCallback = null, CancellationToken token = default)
        {
            if (programmingController == null)
            {
                throw new ArgumentNullException(nameof(programmingController));
            }

            DeviceDescription? connectedDescription = _view.ConnectedDescription;

            if (connectedDescription == null)
            {
                messageStreamOut.WriteMessage(Resources.String32);
                return;
            }

            // object.Equals returns true when both references are the same or when the first
            // argument's Equals accepts the second.
            if (!Equals(connectedDescription, _currentDeviceDescription))
            {
                messageStreamOut.WriteMessage(string.Format(Resources.ConnectedDeviceNotEqualsProjectDevice, _currentDeviceDescription.Name, connectedDescription.Name));
                return;
            }

            await _pollDeviceService.StopPollingDevices().WithAggregatedExceptions();

            var isUniqueIdModificatorStored = false;

            try
            {
                // The handler registration is disposed when the try block ends, before polling
                // restarts. The flag records whether a unique-id modifier was stored during the
                // write.
                using var _ = DomainEvents.RegisterHandler<VariableUniqueIdModificatorStoredEvent>(_ => { isUniqueIdModificatorStored = true; });
                await StoreProgramWithFirmwareUpdateToDeviceAsync(messageStreamOut, programmingController, successCallback).WithAggregatedExceptions();
            }
            finally
            {
                await _pollDeviceService.StartPollingDevices().WithAggregatedExceptions();
            }

            // The first scheme document is taken as the project document, and
            // InvalidOperationException is thrown when there is none.
            var projectDocument = GetSchemeDocuments().FirstOrDefault() ?? throw new InvalidOperationException();

            // If storing recorded a unique-id modifier while the project had no pending changes,
            // the document is marked modified and saved at once. When the project already has
            // unsaved changes, nothing is saved here.
            if (!projectDocument.IsModified && isUniqueIdModificatorStored)
            {
                projectDocument.IsModified = true;
                await _serializationPresenter.SaveProject(projectDocument).WithAggregatedExceptions();
            }
        }
        #endregion
    }
}
