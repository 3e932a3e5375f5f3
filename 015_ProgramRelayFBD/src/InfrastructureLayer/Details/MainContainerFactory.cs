/*
 * Builds the main editor container for a project. Create resolves the device description, builds a
 * generator facade and a presenter facade, and gives the project a compiler factory. It then sets
 * up the watch panel and a simulation service, and registers modified and search services on the
 * project. Next it creates a main view and a duplicate DrawingView that share the simulation
 * service. A handler that removes variables from remote devices is attached to the variable
 * manager and detached when the container is disposed. One simulation timer, made in the
 * constructor, serves every container this factory builds.
 */
using System;
using System.Windows.Forms;
using CommandProcessor;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.ApplicationLayer.Services;
using ProgramRelayFBD.ApplicationLayer.Simulation;
using ProgramRelayFBD.ApplicationLayer.Settings.Autosave;
using ProgramRelayFBD.ApplicationLayer.ST.Exporting;
using ProgramRelayFBD.ApplicationLayer.Interfaces;
using ProgramRelayFBD.ApplicationLayer.VariablesTable;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Services;
using ProgramRelayFBD.DomainLayer.FirmwareAggregate;
using ProgramRelayFBD.DomainLayer.Helper;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.DomainLayer.Macroes;
using ProgramRelayFBD.DomainLayer.ST;
using ProgramRelayFBD.Factories;
using ProgramRelayFBD.Helper;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Master;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Simulation;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Simulation.ViewModels;
using ProgramRelayFBD.InfrastructureLayer.Details.Simulation;
using ProgramRelayFBD.Properties;
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.Helper;
using Jalmenex.ProgrammableRelay.Series200;

namespace ProgramRelayFBD.InfrastructureLayer.Details
{
  internal sealed class MainContainerFactory : BaseContainerFactory
  {
    private readonly ITimeSource _timeSource;
    /// <summary>
    /// Created once per factory and handed to both views and to the simulation service in every
    /// Create call, so they all use the same timer.
    /// </summary>
    private readonly ISimulationTimer _simulationTimer;
    private readonly ITaskLauncher _taskLauncher;
    private readonly ITruncateNameToMaxLengthService _truncateNameToMaxLengthService;

    public MainContainerFactory(ITimeSource timeSource, ITaskLauncher taskLauncher, ITruncateNameToMaxLengthService truncateNameToMaxLengthService)
    {
      _timeSource = timeSource ?? throw new ArgumentNullException(nameof(timeSource));
      _simulationTimer = new SimulationTimer();
      _taskLauncher = taskLauncher ?? throw new ArgumentNullException(nameof(taskLauncher));
      _truncateNameToMaxLengthService = truncateNameToMaxLengthService ?? throw new ArgumentNullException(nameof(truncateNameToMaxLengthService));
    }

    internal override Control Create(DrawingDocument project, FormPresenter presenter, DebuggingSettingsViewModel simulatorSettings, IEventAggregator eventAggregator,
      ISimulationVariableRepository simulationVariableRepository, CompilerFactoryProvider compilerFactoryProvider, IProjectSettingsModelRepository projectSettingsModelRepo,
      IDrawingDocumentRepository drawingDocumentRepository, IClipboardTool clipboardTool, IDeviceTargetRepository deviceTargetRepository,
      IVariableUniqueIdModificatorSerializer variableUniqueIdModificatorSerializer, IExportStProgramElementToClipboardService exportStComponentsService,
      IFunctionRepository functionRepository, IFunctionBlockRepository functionBlockRepository, ISelectSimulationVariableService selectSimulationVariableService, 
      IVariableReferenceService variableReferenceService)
    {
      // The device description comes from the presenter, not from the project. It feeds the
      // generator, the compiler factory and the visualization check.
      var deviceDescription = presenter.GetDeviceDescription();
      IGeneratorFacade generator = CreateGeneratorFacade(deviceDescription);
      IFormView mainView = presenter.View;
      var facade = new MainPresenterFacade(presenter, project, new DeviceModuleParametersResolver(), generator, projectSettingsModelRepo, new CreateModbusRequestService());
      var libraryFactory = new LibraryDefaultFactory(mainView.LibraryPresenter, new MacroLibraryGroupFactory(mainView.LibraryPresenter));

      // Set on the project before any view is created, using the generator and presenter facade
      // built above.
      project.CompilerFactory = compilerFactoryProvider.CreateForProject(deviceDescription, facade, mainView, generator);

      // Only device families that report a visualization module load it, by assembly name and type
      // name.
      if (deviceDescription.DeviceFamily.HasVisualizationModule())
        presenter.LoadVisualizationModule("Jalmenex.Visualization.dll", "Jalmenex.Visualization.VisualizationAdapter");

      var changeObservedVariableService = new ChangeObservedVariableService(project.ManagerInfoVariables, selectSimulationVariableService);
      // The same watch panel presenter goes to the simulation service and to the synchronizer
      // below, so all three share it.
      var watchPanelPresenter = new WatchPanelPresenter(new WatchPanelViewModel(), changeObservedVariableService, new SortObservedVariablesService(),
        variableReferenceService, simulationVariableRepository);
      var simulationService = new DrawingSimulationService(simulatorSettings, watchPanelPresenter, mainView.GetSimulatorDateTimeProvider(),
        mainView, presenter, _timeSource, _simulationTimer, project.ManagerInfoVariables);

      var modifiedService = new ModifiedService(project, new[] { mainView });
      project.ServiceManager.AddService(modifiedService);      
      // The search marks and scrolls to an element of the document, as the usages of a variable
      // go to it.
      var searchService = new SearchService(project);
      searchService.Start();
      project.ServiceManager.AddService(searchService);
      
      // One editor-mode mouse action service and one extractor are passed to both views.
      var elementMouseActionService = new EditorModeMouseActionService(presenter, projectSettingsModelRepo);
      IExtractFromElementService extractFromElementService = new ExtractFromElementService();
      // Only the main view receives the event aggregator. The duplicate view omits it, so
      // CreateView gives it an EmptyEventAggregator.
      DrawingView mainDrawingView = CreateView(Jalmenex.ExternalInterfaces.Properties.Resources.MainView, mainView, project, libraryFactory, simulationVariableRepository, 
        projectSettingsModelRepo, elementMouseActionService, clipboardTool, drawingDocumentRepository, deviceTargetRepository, variableUniqueIdModificatorSerializer, 
        exportStComponentsService, functionRepository, functionBlockRepository, _simulationTimer, _taskLauncher, extractFromElementService, 
        _truncateNameToMaxLengthService, eventAggregator);
      mainDrawingView.ServiceManager.AddService(simulationService);
      // Built from the same project, library factory and services as the main view; only its name
      // and event aggregator differ.
      DrawingView viewForCopying = CreateView(Resources.DuplicateView, mainView, project, libraryFactory, simulationVariableRepository,
        projectSettingsModelRepo, elementMouseActionService, clipboardTool, drawingDocumentRepository, 
        deviceTargetRepository, variableUniqueIdModificatorSerializer, exportStComponentsService, functionRepository, functionBlockRepository, _simulationTimer, _taskLauncher,
        extractFromElementService, _truncateNameToMaxLengthService);
      // Registered on the duplicate view too, so both views share one simulation service instance.
      viewForCopying.ServiceManager.AddService(simulationService);

      var rubScope = new RemoveVariableFromRemoteDevice(new RemoteSlaveDeviceRepository(projectSettingsModelRepo));
      // Kept in a local so the identical delegate instance can be unsubscribed on dispose; a new
      // lambda there would not match the subscribed one.
      Action<object, Guid> removeVariable = (_, guid1) => rubScope.Remove(guid1);
      // Whenever a variable is removed from the project, its Guid is also passed to
      // rubScope.Remove.
      project.ManagerInfoVariables.VariableInfoRemoved += removeVariable;

      var projectWatchPanelSynchronizer = new ProjectWatchPanelSynchronizer(project, watchPanelPresenter, simulationService);
      // The container gets both views, the main form view, the debug settings and the synchronizer
      // that links the project, the watch panel and the simulation service.
      var containerScheme = new ContainerScheme(new[] { mainDrawingView, viewForCopying }, mainView, simulatorSettings, projectWatchPanelSynchronizer);
      // Detaching on dispose keeps the project's variable manager from holding the container's
      // handler after the container is gone.
      containerScheme.Disposed += (_, __) => { project.ManagerInfoVariables.VariableInfoRemoved -= removeVariable; };

      return containerScheme;
    }
  }
}
