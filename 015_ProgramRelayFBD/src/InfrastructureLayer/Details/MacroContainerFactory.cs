using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using CommandProcessor;
using Nevron.Dom;
using Nevron.UI.WinForm.Controls;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.ApplicationLayer.Simulation;
using ProgramRelayFBD.ApplicationLayer.ST.Exporting;
using ProgramRelayFBD.ApplicationLayer.Interfaces;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Services;
using ProgramRelayFBD.DomainLayer.ST;
using ProgramRelayFBD.Factories;
using ProgramRelayFBD.Helper;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Simulation;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Simulation.ViewModels;
using ProgramRelayFBD.InfrastructureLayer.Details.Simulation;
using ProgramRelayFBD.Macroes;
using ProgramRelayFBD.Properties;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.MessageBox;
using Jalmenex.ProgrammableRelay.Helper;

namespace ProgramRelayFBD.InfrastructureLayer.Details
{
  /// <summary>
  /// Builds the editor of a macro scheme: a main view and a duplicate view with their own
  /// simulation, always compiled by the default compiler, and a Save command on both toolbars that
  /// saves the macro through the serialization presenter.
  /// </summary>
  internal sealed class MacroContainerFactory : BaseContainerFactory
  {
    private readonly SerializationPresenter _serializationPresenter;
    private readonly ITimeSource _timeSource;
    private readonly ISimulationTimer _simulationTimer;
    private readonly ITaskLauncher _taskLauncher;
    private readonly ITruncateNameToMaxLengthService _truncateNameToMaxLengthService;

    public MacroContainerFactory(SerializationPresenter serializationPresenter, ITimeSource timeSource, ITaskLauncher taskLauncher,
      ITruncateNameToMaxLengthService truncateNameToMaxLengthService)
    {
      _serializationPresenter = serializationPresenter ?? throw new ArgumentNullException(nameof(serializationPresenter));
      _timeSource = timeSource ?? throw new ArgumentNullException(nameof(timeSource));
      _simulationTimer = new SimulationTimer();
      _taskLauncher = taskLauncher ?? throw new ArgumentNullException(nameof(taskLauncher));
      _truncateNameToMaxLengthService = truncateNameToMaxLengthService ?? throw new ArgumentNullException(nameof(truncateNameToMaxLengthService));
    }

    internal override Control Create(DrawingDocument doc, FormPresenter presenter, DebuggingSettingsViewModel simulatorSettings, IEventAggregator eventAggregator,
      ISimulationVariableRepository simulationVariableRepository, CompilerFactoryProvider compilerFactoryProvider, IProjectSettingsModelRepository projectSettingsModelRepo,
      IDrawingDocumentRepository drawingDocumentRepository, IClipboardTool clipboardTool, IDeviceTargetRepository deviceTargetRepository,
      IVariableUniqueIdModificatorSerializer variableUniqueIdModificatorSerializer, IExportStProgramElementToClipboardService exportStComponentsService,
      IFunctionRepository functionRepository, IFunctionBlockRepository functionBlockRepository, ISelectSimulationVariableService selectSimulationVariableService,
      IVariableReferenceService variableReferenceService)
    {
      var macro = (Macro)doc;
      IFormView mainView = presenter.View;
      var generator = CreateGeneratorFacade(doc.DeviceDescription);
      doc.CompilerFactory = new CompilerDefaultFactory(mainView, new GeneratorDefaultFactory(generator), projectSettingsModelRepo, drawingDocumentRepository);
      var libraryFactory = new LibraryDefaultFactory(mainView.LibraryPresenter, new MacroLibraryGroupFactory(mainView.LibraryPresenter));

      var changeObservedVariableService = new ChangeObservedVariableService(doc.ManagerInfoVariables, selectSimulationVariableService);
      var watchPanelPresenter = new WatchPanelPresenter(new WatchPanelViewModel(), changeObservedVariableService, new SortObservedVariablesService(),
        variableReferenceService, simulationVariableRepository);
      var simulationService = new DrawingSimulationService(simulatorSettings, watchPanelPresenter, mainView.GetSimulatorDateTimeProvider(),
        mainView, presenter, _timeSource, _simulationTimer, doc.ManagerInfoVariables);

      var modifiedService = new ModifiedService(doc, new[] { mainView });
      doc.ServiceManager.AddService(modifiedService);
      // The search marks and scrolls to an element of the document, as the usages of a variable
      // go to it.
      var searchService = new SearchService(doc);
      searchService.Start();
      doc.ServiceManager.AddService(searchService);

      var elementMouseActionService = new EditorModeMouseActionService(presenter, projectSettingsModelRepo);
      IExtractFromElementService extractFromElementService = new ExtractFromElementService();
      var mainDrawingView = CreateView(Jalmenex.ExternalInterfaces.Properties.Resources.MainView, mainView, doc, libraryFactory, simulationVariableRepository,
        projectSettingsModelRepo, elementMouseActionService, clipboardTool, drawingDocumentRepository, deviceTargetRepository, variableUniqueIdModificatorSerializer,
        exportStComponentsService, functionRepository, functionBlockRepository, _simulationTimer, _taskLauncher, extractFromElementService,
        _truncateNameToMaxLengthService, eventAggregator);
      mainDrawingView.ServiceManager.AddService(simulationService);
      var duplicateView = CreateView(Resources.DuplicateView, mainView, doc, libraryFactory, simulationVariableRepository,
        projectSettingsModelRepo, elementMouseActionService, clipboardTool, drawingDocumentRepository, deviceTargetRepository, variableUniqueIdModificatorSerializer,
        exportStComponentsService, functionRepository, functionBlockRepository, _simulationTimer, _taskLauncher, extractFromElementService,
        _truncateNameToMaxLengthService);
      duplicateView.ServiceManager.AddService(simulationService);

      var result = new ContainerScheme(new[] { mainDrawingView, duplicateView }, mainView, simulatorSettings,
        new ProjectWatchPanelSynchronizer(doc, watchPanelPresenter, simulationService));

      var saveCommandContext = new NCommandContext();
      saveCommandContext.Properties.TooltipText = Jalmenex.ExternalInterfaces.Properties.Resources.String6;
      saveCommandContext.Properties.ImageInfo.Image = Resources.Save_16;
      // Save disables the command while it runs; a failed save is shown, not thrown.
      saveCommandContext.Executed += async (sender, args) =>
      {
        args.Context.SetEnabled(false);
        try
        {
          await _serializationPresenter.SaveMacroAsync(macro);
        }
        catch (Exception ex)
        {
          MessageBoxEx.Show(mainView.Window, ex.ToString(), Brand.Current.AppTitle, MessageBoxButtons.OK, JalmenexSystemImages.Exclamation);
        }
      };

      var commands = new List<NCommand>();
      // The first command of each toolbar starts a new group, so that Save stands apart.
      foreach (var commandCollection in new[] { result.MainToolbar.Commands, result.DuplicateToolbar.Commands })
      {
        commandCollection[0].Properties.BeginGroup = true;
        var saveCommand = saveCommandContext.CreateCommand();
        commandCollection.Insert(0, saveCommand);
        commands.Add(saveCommand);
      }

      var docCommands = MacroContextCommandFactory.GetDocumentContextCommands(doc).ToArray();
      result.MainToolbar.Commands.AddRange(docCommands);
      result.DuplicateToolbar.Commands.AddRange(docCommands);

      // The Save commands are enabled only while the macro is modified and its modified service
      // is active.
      var commandManager = Program.CommandsManager;
      commandManager.RegisterCommands(commands, commandCollection =>
      {
        var modified = doc.GetServiceOfType(typeof(ModifiedService)).Status == ServiceStatus.Activated && doc.IsModified;
        foreach (var command in commandCollection)
        {
          command.Enabled = modified;
        }
      });
      result.Disposed += (_, __) => commandManager.DeregisterCommands(commands);
      return result;
    }
  }
}
