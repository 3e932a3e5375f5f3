/*
 * Base for factories that build the editor control for a drawing document. CreateView wires one
 * DrawingView. It makes a simulation component, one element-update service and a presenter chosen
 * by the device family's container version, then registers the update service on the view and
 * initializes the view. Subclasses implement Create and may use CreateGeneratorFacade.
 */
using System;
using System.Windows.Forms;
using CommandProcessor;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.ApplicationLayer.Services;
using ProgramRelayFBD.ApplicationLayer.Simulation;
using ProgramRelayFBD.ApplicationLayer.ST.Exporting;
using ProgramRelayFBD.ApplicationLayer.Interfaces;
using ProgramRelayFBD.ApplicationLayer.VariablesTable;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Helper;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.DomainLayer.Macroes;
using ProgramRelayFBD.DomainLayer.ST;
using ProgramRelayFBD.Helper;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Simulation;
using ProgramRelayFBD.InfrastructureLayer.Details.Simulation;
using Nevron.Diagram.WinForm;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.Helper;
using Jalmenex.ProgrammableRelayGeneral.Interfaces;

namespace ProgramRelayFBD.InfrastructureLayer.Details
{
  internal abstract class BaseContainerFactory
  {
    /// <summary>
    /// Subclasses return the finished control; the parameters carry the repositories and services
    /// that each view needs.
    /// </summary>
    internal abstract Control Create(DrawingDocument doc, FormPresenter presenter, DebuggingSettingsViewModel simulatorSettings, IEventAggregator eventAggregator,
      ISimulationVariableRepository simulationVariableRepository, CompilerFactoryProvider compilerFactoryResolver, IProjectSettingsModelRepository deviceAdjustmentOptionsRepo, 
      IDrawingDocumentRepository drawingDocumentRepository, IClipboardTool clipboardTool, IDeviceTargetRepository deviceTargetRepository, 
      IVariableUniqueIdModificatorSerializer variableUniqueIdModificatorSerializer, IExportStProgramElementToClipboardService exportStComponentsService, 
      IFunctionRepository functionRepository, IFunctionBlockRepository functionBlockRepository, ISelectSimulationVariableService selectSimulationVariableService, 
      IVariableReferenceService variableReferenceService);

    /// <summary>
    /// Builds a new generator facade for the given device description on every call.
    /// </summary>
    protected IGeneratorFacade CreateGeneratorFacade(DeviceDescription deviceDescription)
    {
      return new GeneratorFacade(deviceDescription);
    }

    /// <summary>
    /// Each call builds its own simulation component and presenter, so two views of one document
    /// share only the services passed in. A null eventAggregator is replaced by an
    /// EmptyEventAggregator.
    /// </summary>
    protected static DrawingView CreateView(string name, IFormView mainForm, DrawingDocument document, ILibraryFactory libraryFactory,
      ISimulationVariableRepository simulationVariableRepository, IProjectSettingsModelRepository deviceAdjustmentOptionsRepo, IElementMouseActionService elementMouseActionService,
      IClipboardTool clipboardTool, IDrawingDocumentRepository drawingDocumentRepository, IDeviceTargetRepository deviceTargetRepository, IVariableUniqueIdModificatorSerializer variableUniqueIdModificatorSerializer,
      IExportStProgramElementToClipboardService exportStComponentsService, IFunctionRepository functionRepository, IFunctionBlockRepository functionBlockRepository, ISimulationTimer simulationTimer,
      ITaskLauncher taskLauncher, IExtractFromElementService extractFromElementService, ITruncateNameToMaxLengthService truncateNameToMaxLengthService, IEventAggregator eventAggregator = null)
    {
      var simulation = new SimulationComponent(new RegisterMouseActionService(), eventAggregator ?? new EmptyEventAggregator(), simulationVariableRepository, elementMouseActionService, simulationTimer, 
        new SimulationModeMouseActionService(new ChangeSimulationVariableValueService()), taskLauncher, extractFromElementService);
      // One instance feeds both the paste tool and the view's service manager, so both use the
      // same update service.
      var elementsUpdateService = new VisualyUpdateElementsService();
      // Called once, inside the DrawingView constructor call below, so the macro, paste and
      // progress helpers are created anew for each view.
      IDrawingViewPresenter CreateDrawingViewPresenter()
      {
        // The device description used for macro creation comes from the main form's macro target,
        // not from the document.
        var allowedTypeNamesForMacroCreatingService = new GetAllowedTypeNamesForMacroCreatingService(mainForm.Presenter.GetMacroTarget().GetDeviceDescription());
        var scrollToElementCommandProcessor = new ScrollToElementCommandProcessor(mainForm.Presenter, null);
        var generateMacroService = new GenerateMacroFromSelectionService(document, mainForm.SerializationPresenter, mainForm.Presenter.GetMacroTarget().GetDeviceDescription(),
          mainForm.InitializeElementService, allowedTypeNamesForMacroCreatingService, scrollToElementCommandProcessor);
        var progressForm = new ShowProgressForm(mainForm);
        var pasteTool = new CopyPasteTool(elementsUpdateService, clipboardTool, drawingDocumentRepository, exportStComponentsService, functionRepository, functionBlockRepository);
        // Container version 0 or 1 selects the classic presenter and 2 selects the ContainersVer2
        // presenter. Any other value throws NotSupportedException before the view exists.
        switch (document.DeviceDescription.DeviceFamily.VersionContainers)
        {
          case 0:
          case 1:
            return new ProgramRelayFBD.InfrastructureLayer.Adapters.DrawingViewPresenter(simulation, pasteTool, generateMacroService, deviceTargetRepository, clipboardTool, progressForm, deviceAdjustmentOptionsRepo,
              variableUniqueIdModificatorSerializer);
          case 2:
            // Only version 2 builds the network-variable handler. It is fed parameter mappings
            // from the project settings, a text validator for the device code page, variable paths
            // from the document catalog and the name truncation service.
            var mappingParameterRepository = new MappingParameterRepository(deviceAdjustmentOptionsRepo);
            var variableParameterPathProvider = new VariableParameterPathProvider(document.ManagerInfoVariables.Catalog);
            var networkVariableEventsHandler = new NetworkVariableEventsHandler(mappingParameterRepository,
              new ValidateTextByCodePageService(document.DeviceDescription.CodePage), variableParameterPathProvider, truncateNameToMaxLengthService);
            return new ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.DrawingViewPresenter(networkVariableEventsHandler, simulation,
              pasteTool, generateMacroService, deviceTargetRepository, clipboardTool, progressForm, deviceAdjustmentOptionsRepo,
              variableUniqueIdModificatorSerializer);
          default:
            throw new NotSupportedException();
        }
      }

      // DockStyle.Fill makes the view fill its parent container.
      var view = new DrawingView(CreateDrawingViewPresenter(), mainForm, document, libraryFactory, elementMouseActionService, simulationTimer)
      {
        Name = name,
        Dock = DockStyle.Fill
      };
      view.ServiceManager.AddService(elementsUpdateService);
      view.Initialize();

      return view;
    }
  }
}
