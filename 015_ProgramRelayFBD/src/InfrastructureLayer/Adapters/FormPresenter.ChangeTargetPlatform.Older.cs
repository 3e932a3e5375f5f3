/*
 * Switches the open project to a different target device platform. It picks a target description,
 * builds a rules executor for the source-to-target transition, pauses the project's undo history,
 * and runs the supplied change service while local domain-event handlers collect its findings into
 * lists and flags. After a successful change it reports removed variables and components,
 * dispatches the deferred events, redeploys device targets, loads visualization or interface
 * modules as needed and refreshes the library and active view. An aborted change reloads
 * visualization resources if they were released, and once the change has started the program is
 * marked for update and history is restarted.
 */
#pragma warning disable CS1591
#pragma warning disable CS8981

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.ComponentModel;
using System.ComponentModel.Composition;
using CommandProcessor;
using DomainTemplates;
using MxProtocolCommon;
using Nevron.Diagram;
using Nevron.UI.WinForm.Controls;
using Jalmenex.ControlLibrary.Settings;
using Jalmenex.DeviceContainersVer2.Enums;
using Jalmenex.DeviceContainersVer2.Models;
using Jalmenex.DeviceContainersVer2.Services;
using Jalmenex.DeviceContainersVer2.TargetPorts;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.General;
using Jalmenex.General.Interfaces;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.Events;
using Jalmenex.ProgrammableRelay.Services;
using ProgramRelayFBD.Annotations;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.ApplicationLayer.Interfaces;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.ApplicationLayer.Simulation;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Events;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Services;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Services.ContainerTemplates;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Services.DeviceVisualizationModuleData;
using ProgramRelayFBD.DomainLayer.Events;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.DomainLayer.Model;
using ProgramRelayFBD.DomainLayer.Project;
using ProgramRelayFBD.DomainLayer.Services;
using ProgramRelayFBD.DomainLayer.Services.NetworkDevicesInfoData;
using ProgramRelayFBD.DomainLayer.Services.ProxyDevice;
using ProgramRelayFBD.DomainLayer.Settings;
using ProgramRelayFBD.DomainLayer.SimulationAPI;
using ProgramRelayFBD.DomainLayer.StartupParameters;
using ProgramRelayFBD.Factories;
using ProgramRelayFBD.Infrastructure.AdvancedPredefinedValues;
using ProgramRelayFBD.Infrastructure.RepositoriesImpl;
using ProgramRelayFBD.Infrastructure.Serialization;
using ProgramRelayFBD.Infrastructure.Serialization.Errors;
using ProgramRelayFBD.Infrastructure.Serialization.SystemVariables;
using ProgramRelayFBD.Logger;
using ProgramRelayFBD.Presentation.RelayDeviceImpl;
using ProgramRelayFBD.Presentation.RelayDeviceImpl.NetTcpPipe;
using ProgramRelayFBD.Presentation.RelayDeviceImpl.NetTcpPipe.Commands;
using ProgramRelayFBD.Presentation.SettingsView;
using ProgramRelayFBD.Presentation.SettingsView.ProgramStatus;
using ProgramRelayFBD.Presentation.SettingsView.SettingsTree;
using RdEditLibrary;
using Svg;
using NetMessage = Jalmenex.ControlLibrary.Settings.NetMessage;
using SimulationUniPort = ProgramRelayFBD.DomainLayer.SimulationAPI.SimulationUniPort;
using MVP;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters;

using static HyperlinkHelper;

public sealed partial class FormPresenter : BasePresenter<IFormView>,
    IConfigurationParameters, IPipeCommands, INotifyPropertyChanged,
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
    IDomainEventHandler<DeviceTargetWasDeployedEvent>,
    ILoadVisualizationModuleService
{
    /// <summary>
    /// The caller supplies the service that applies the change; this method only prepares its
    /// inputs, listens to the domain events it raises and reacts afterwards.
    /// </summary>
    public async Task ChangeTargetPlatform(IChangeTargetPlatformService changeProjectPlatformService)
    {
        // These locals are filled only by the local event handlers below while the change service
        // runs, and read after it finishes or in the catch block.
        bool isNeedToLoadInterfaceModules = false;
        bool wasVisualizationModuleReleased = false;
        var deviceModulesToDeploy = new List<DeviceExtensionModel>();
        var componentToRemoveInfo = new List<string>();
        var variableReferencesToRemove = new List<BaseReferenceToVariableDescriptor>();

        // The target is chosen from the current device description and the view's connected
        // description; a null result ends the method before history is stopped or anything is
        // changed.
        DeviceDescription toDeviceDescription = _selectDeviceService.ByDeviceFamily(GetDeviceDescription(), _view.ConnectedDescription);
        if (toDeviceDescription == null)
            return;

        DeviceDescription fromDeviceDescription = GetDeviceDescription();

        // The executor depends on both the source and the target description, so the same target
        // can yield different rules from different starting platforms.
        IChangeTargetPlatformRulesExecutor rulesExecutor = await _targetPlatformRulesFactory
            .CreateRulesExecutorByPlatformTransition(
                fromDeviceDescription, toDeviceDescription,
                _view, _moduleVisualization, this, this);

        // A missing project document aborts the change with an exception before any handler is
        // registered.
        AbstractDocument project = _view.GetProjectDocument() ?? throw new InvalidOperationException();
        // ToList evaluates the document enumeration once; the OfType filter on the next line is
        // lazy over that fixed list.
        var allNDrawingDocuments = GetNDrawingDocumentsExceptProject().ToList();
        var allDrawingDocuments = allNDrawingDocuments.OfType<DrawingDocument>();

        // Handles slot-number change events against the project settings repository and the
        // variables panel; it is registered with the other handlers inside the try block.
        var interfaceSlotNumberChangedEvent = new TargetPlatformTransition.InterfaceSlotNumberChangedEventHandler(
            _projectSettingsModelRepo, _variablesPanelPresenter);
        // Created before the try block so the finally block can mark the program for update.
        var updateProgramService = new DefaultUpdateProgramService(_view);

        // A missing service yields null and the null-conditional calls skip it, but a service of
        // another type makes the cast throw. History stays stopped until the finally block.
        HistoryManager historyManager = (HistoryManager)project.GetServiceOfType(typeof(HistoryManager));
        historyManager?.Stop();

        // PID blocks are removed from the project at once, while the event is raised, rather than
        // being collected for later.
        void LocPidRegToDeleteFoundEvent(PidRegToDeleteFoundEvent ev)
        {
            _componentToRemoveService.RemovePidBlocksFromProject(ev.PidIDs, project);
        }

        void LocVariableRefsToRemoveFoundEvent(VariableReferencesToRemoveFoundEvent ev)
        {
            variableReferencesToRemove.AddRange(ev.References);
        }

        void LocComponentToRemoveOnTargetPlatformChangingEvent(ComponentToRemoveOnTargetPlatformChangingEvent ev)
        {
            componentToRemoveInfo.Add(ev.RemovedComponentInfo);
        }

        // Settings models are removed or added in the repository at once, as each discovery event
        // arrives.
        void LocModelTypeToRemoveFromProjectSettingsDiscoveredEvent(ModelTypeToRemoveFromProjectSettingsDiscoveredEvent ev)
        {
            _projectSettingsModelRepo.RemoveModel(ev.ModelType);
        }

        void LocModelsToRemoveFromProjectSettingsDiscoveredEvent(ModelsToRemoveFromProjectSettingsDiscoveredEvent ev)
        {
            foreach (var modelType in ev.ModelTypeToRemoveList)
                _projectSettingsModelRepo.RemoveModel(modelType);
        }

        void LocModelForAddToProjectSettingsDiscoveredEvent(ModelForAddToProjectSettingsDiscoveredEvent ev)
        {
            _projectSettingsModelRepo.AddModel(ev.ModelForAdd);
        }

        void LocDeviceExtensionModelsAddedToProjectEvent(DeviceExtensionModelsAddedToProjectEvent ev)
        {
            deviceModulesToDeploy.AddRange(ev.DeviceExtensionModels);
        }

        void LocInterfaceModulesToLoadFoundEvent(InterfaceModulesToLoadFoundEvent ev)
        {
            isNeedToLoadInterfaceModules = true;
        }

        void LocVisualizationModuleReleasedEvent(VisualizationModuleReleasedEvent ev)
        {
            wasVisualizationModuleReleased = true;
        }

        // Each registration is disposed when the try block is left, normally or by an exception,
        // so the handlers never outlive this change and are already gone when catch or finally
        // run.
        try
        {
            using var _ = DomainEvents.RegisterHandler<PidRegToDeleteFoundEvent>(LocPidRegToDeleteFoundEvent);
            using var ___ = DomainEvents.RegisterHandler<VariableReferencesToRemoveFoundEvent>(LocVariableRefsToRemoveFoundEvent);
            using var _____ = DomainEvents.RegisterHandler<ComponentToRemoveOnTargetPlatformChangingEvent>(LocComponentToRemoveOnTargetPlatformChangingEvent);
            using var _______ = DomainEvents.RegisterHandler<ModelTypeToRemoveFromProjectSettingsDiscoveredEvent>(LocModelTypeToRemoveFromProjectSettingsDiscoveredEvent);
            using var _________ = DomainEvents.RegisterHandler<ModelsToRemoveFromProjectSettingsDiscoveredEvent>(LocModelsToRemoveFromProjectSettingsDiscoveredEvent);
            using var __________ = DomainEvents.RegisterHandler<ModelForAddToProjectSettingsDiscoveredEvent>(LocModelForAddToProjectSettingsDiscoveredEvent);
            using var ________ = DomainEvents.RegisterHandler<DeviceExtensionModelsAddedToProjectEvent>(LocDeviceExtensionModelsAddedToProjectEvent);
            using var __________2 = DomainEvents.RegisterHandler<InterfaceModulesToLoadFoundEvent>(LocInterfaceModulesToLoadFoundEvent);
            using var ______ = DomainEvents.RegisterHandler<VisualizationModuleReleasedEvent>(LocVisualizationModuleReleasedEvent);
            using var _2 = DomainEvents.RegisterHandler<InterfaceSlotNumberChangedEvent>(interfaceSlotNumberChangedEvent.Handle);
            // Commits are applied as soon as each commit event is raised; the async variant
            // returns the commit's task to the dispatcher.
            using var _3 = DomainEvents.RegisterHandler<TargetPlatformChangeCommitCreatedEvent>((ev) => { ev.Commit(); });
            using var t = DomainEvents.RegisterAsyncHandler<TargetPlatformChangeCommitCreatedAsyncEvent>((ev) => { return ev.Commit(); });
            // Routes deploy events raised while registered to this presenter's own Handle method.
            using var _4 = DomainEvents.RegisterHandler<DeviceTargetWasDeployedEvent>(Handle);
            
            // A dispatcher is handed to the change service; its queued events are dispatched only
            // after the removal messages have been shown.
            var changeTargetPlatformEvents = DomainEvents.CreateEventDispatcher();
            await changeProjectPlatformService.ChangeByRulesExecutor(
                rulesExecutor, toDeviceDescription, project, allDrawingDocuments, changeTargetPlatformEvents);

            // Both messages are shown only when the change produced at least one removed reference
            // or component.
            if (variableReferencesToRemove.Any())
                ShowMessageVariablesWasRemoved(variableReferencesToRemove);
            if (componentToRemoveInfo.Any())
                ShowMessageComponentsWasRemoved(componentToRemoveInfo);

            // Обновляем таблицу переменных с учетом изменений в проекте.
            await changeTargetPlatformEvents.Dispatch();

            // Container templates are cleared before the device targets are deployed for the new
            // platform.
            _containerTemplateRepository.Clear();
            
            // The main target is deployed from the target's Dev value each time; extension modules
            // only when the change reported added ones.
            _deployMainDeviceTarget.DeployByDevValue(toDeviceDescription.Dev);
            if (deviceModulesToDeploy.Any())
            {
                new DeployExtensionModuleTargetService(_deviceModuleTargetRepository)
                    .DeployByDeviceExtensionModels(deviceModulesToDeploy);
            }

            // The module is loaded whenever the target family has visualization, even when the
            // source family had it too.
            if (toDeviceDescription.DeviceFamily.HasVisualizationModule())
            {
                LoadVisualizationModule("Jalmenex.Visualization.dll", "Jalmenex.Visualization.VisualizationAdapter");
            }
            
            // Screens are initialized only when moving from a family without visualization to one
            // with it. Example: without to with loads the module and initializes, passing true
            // when the home page is FirstScreen; with to with only loads.
            if (!fromDeviceDescription.DeviceFamily.HasVisualizationModule()
                && toDeviceDescription.DeviceFamily.HasVisualizationModule())
            {
                VisualizationModule?.InitializeScreensManager(
                    GetHomePage(toDeviceDescription) is HomePage.FirstScreen);
            }

            // The flag is set by InterfaceModulesToLoadFoundEvent, so this load happens at most
            // once, however many such events were raised.
            if (isNeedToLoadInterfaceModules)
                LoadInterfaceModules();

            // DockManager may be null, but DocumentManager is dereferenced without a check once
            // DockManager exists.
            NUIDocument documentManagerActiveDocument = ((IDockManagerContainer)_view).DockManager?.DocumentManager.ActiveDocument;

            // The library is reinitialized only when a document is active, passing its client as
            // an IViewPanel or null.
            if (documentManagerActiveDocument != null)
            {
                _view.LibraryPresenter.ReinitializeLibrary(documentManagerActiveDocument.Client as IViewPanel);
            }
            (CurrentDocumentView as IActivatedView)?.OnActivatedView();

            await ClearContainerLanguageProjectorPreview();
        }
        catch (Exception ex) when (ex.InnerException is OperationAbortedException
                                   || ex is OperationAbortedException)
        {
            // Only aborts are caught, raised directly or as an inner exception; other exceptions
            // propagate after finally. Resources are reloaded only if the released event was seen
            // before the abort.
            if (wasVisualizationModuleReleased)
            {
                _moduleVisualization.ReloadVisualizationResources();
            }
        }
        finally
        {
            // Reached after success, an abort or any other exception, so the program is marked for
            // update and undo history resumes on every path past the early return.
            updateProgramService.SetNeedUpdateProgram();

            historyManager?.Start();
        }
    }
}
