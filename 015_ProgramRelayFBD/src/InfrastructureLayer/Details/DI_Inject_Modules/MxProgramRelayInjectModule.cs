/*
 * Sets up the application's Ninject bindings, plus a small record that pairs a command with a
 * title and a description. MainInjectModule keeps the command-line arguments; Load registers
 * settings, autosave, project repositories, structured text, simulation, files, dialogs, devices,
 * the component library, plug-ins and updates. Some singleton bindings do work when they are first
 * resolved: the settings repository loads itself on activation and stores itself on deactivation,
 * and the device target repository fills itself from the built-in descriptions and from every
 * ITargetFileRepository. Bindings without a scope give a new instance for each request.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Jalmenex.ProgrammableRelay;
using Ninject.Modules;
using Ninject.Parameters;
using Microsoft.Extensions.Options;
using Ninject;
using System.ComponentModel.Design;
using Jalmenex.DeviceContainersVer2.Services;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Services;
using ProgramRelayFBD.DomainLayer.Factories;
using ProgramRelayFBD.InfrastructureLayer.Details.Factories;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.InfrastructureLayer.Details;
using Jalmenex.MessageBox;
using CommandProcessor;
using ContentUpdater;
using Simulator;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.Analytics;
using ProgramRelayFBD.ApplicationLayer.Interfaces;
using ProgramRelayFBD.ApplicationLayer.OnlineResources;
using ProgramRelayFBD.ApplicationLayer.ProjectSerialization;
using ProgramRelayFBD.ApplicationLayer.Services;
using ProgramRelayFBD.ApplicationLayer.Settings;
using ProgramRelayFBD.ApplicationLayer.Settings.Autosave;
using ProgramRelayFBD.ApplicationLayer.Simulation;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.DeviceTargets;
using ProgramRelayFBD.DomainLayer.Helper;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.DomainLayer.OnlineResources;
using ProgramRelayFBD.Factories;
using ProgramRelayFBD.InfrastructureLayer.Adapters.AddOns;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization;
using ProgramRelayFBD.InfrastructureLayer.Adapters.OnlineDebugging;
using ProgramRelayFBD.InfrastructureLayer.Adapters.OnlineResources;
using ProgramRelayFBD.InfrastructureLayer.Adapters.OnlineResources.ST;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Macros;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ExternalComponents;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.AdjustProcessors;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ST;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ST.Simulation;
using ProgramRelayFBD.InfrastructureLayer.Adapters.VariablesTable;
using ProgramRelayFBD.InfrastructureLayer.ContainersVer2;
using ProgramRelayFBD.InfrastructureLayer.Details.AutosaveSettings;
using ProgramRelayFBD.InfrastructureLayer.Details.OnlineDebugging;
using ProgramRelayFBD.InfrastructureLayer.Details.Serialization;
using ProgramRelayFBD.InfrastructureLayer.Details.VariableTable;
using ProgramRelayFBD.PresentationLayer;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Settings;
using ProgramRelayFBD.DomainLayer.ST;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.ST;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2.Builder;
using ProgramRelayFBD.Analytics;
using ProgramRelayFBD.ApplicationLayer.ST;
using Microsoft.VisualBasic.Logging;
using Microsoft.VisualBasic.ApplicationServices;

namespace ProgramRelayFBD.InfrastructureLayer.Details.DI_Inject_Modules
{
    /// <summary>
    /// An immutable holder that gives ICommandDescription consumers a command with its title and
    /// description.
    /// </summary>
    sealed class AddOnMenuItem : ICommandDescription
    {
        public ICommand Command { get; }
        public string Title { get; }
        public string Description { get; }
        public AddOnMenuItem(ICommand command, string title, string description)
        {
            Command = command;
            Title = title;
            Description = description;
        }
    }

    sealed class MainInjectModule : NinjectModule
    {
        private readonly string[] _commandLineArgs;

        public MainInjectModule(string[] commandLineArgs)
        {
            _commandLineArgs = commandLineArgs;
        }

        /// <summary>
        /// Binds what the main window, its presenter factory and the presenter take. The program
        /// holds one instance of the command line, the settings, the event aggregator, the
        /// repositories, the clocks and the structured-text processor; the other services are made
        /// for each object that takes them.
        /// </summary>
        public override void Load()
        {
            // ToConstant parses the arguments given to the module once, so every consumer sees the
            // same parser object.
            Bind<CommandLineParser>().ToConstant(new CommandLineParser(_commandLineArgs));
            // These ToSelf bindings have no scope, so each resolution creates a new instance.
            Bind<FormPresenterFactory>().ToSelf();
            Bind<WatchPanelManager>().ToSelf();
            Bind<CleanLogFilesService>().ToSelf();
            Bind<RestartApplicationService>().ToSelf();
            // The events are handled on the thread of the main window, which makes the aggregator;
            // a handler's error is shown to the user.
            Bind<IEventAggregator>().To<EventAggregator>().InSingletonScope()
                .OnActivation(aggregator =>
                {
                    aggregator.Context = new System.Windows.Forms.WindowsFormsSynchronizationContext();
                    aggregator.Logger = new DefaultErrorStreamOut(null);
                });
            // A binding for two services: ICommandProcessor and StContextProcessorProxy resolve to
            // the same singleton. This lets code holding the concrete type set
            // LogicCommandProcessor on the same object that others call through the interface.
            Bind<ICommandProcessor, StContextProcessorProxy>().To<StContextProcessorProxy>().InSingletonScope().Named("StContext");

            // Settings
            Bind<IApplicationSettingsRepository>().To<ApplicationSettingsRepository>().InSingletonScope()
                .OnActivation(repository => repository.Deserialize(new ApplicationSettingsDataSerializer()))
                .OnDeactivation(repository => new ApplicationSettingsDataSerializer().Store(repository.GetStoreModels()));
            Bind<IApplicationSettingsService>().To<ApplicationSettingsService>();
            Bind<IShowApplicationSettingsWindowService>().To<ShowApplicationSettingsWindowService>();
            Bind<IApplicationSettingsSectionFactory>().To<AutosaveSettingsSectionFactory>();
            // Options.Create wraps one ContainerTemplateRepositorySettings with default values,
            // and every consumer gets that same object.
            Bind<IOptions<ContainerTemplateRepositorySettings>>().ToConstant(Options.Create(new ContainerTemplateRepositorySettings()));

            // Autosave
            Bind<IAutosaveActivationService>().To<AutosaveActivationService>().InSingletonScope();
            // The autosave activation service, timer service, timer and session repository have
            // one instance each for the whole program. The autosave services from IAutosaveAction
            // down are made anew for each consumer.
            Bind<IAutosaveTimerService>().To<AutosaveTimerService>().InSingletonScope();
            Bind<IAutosaveTimer>().To<AutosaveTimer>().InSingletonScope();
            Bind<IAutosaveSessionRepository>().To<AutosaveSessionRepository>().InSingletonScope();
            Bind<IAutosaveAction>().To<AutosaveAction>();
            Bind<IAutosaveSettingsChangesApplyService>().To<AutosaveSettingsChangesApplyService>();
            Bind<IAutosaveSettingsUpdateService>().To<AutosaveSettingsUpdateService>();
            Bind<IAutosaveBackupDirectoryService>().To<AutosaveBackupDirectoryService>();
            Bind<IAutosaveBackupFileNameService>().To<AutosaveBackupFileNameService>();
            Bind<IAutosaveFileNameReservationService>().To<AutosaveFileNameReservationService>();
            Bind<IAutosaveSessionFactory>().To<AutosaveSessionFactory>();
            Bind<IAutosaveSessionKeyFactory>().To<AutosaveSessionKeyFactory>();
            Bind<IDirectoryAvailabilityService>().To<DirectoryAvailabilityService>();
            Bind<IProjectSnapshotSaveService>().To<ProjectSnapshotSaveService>();

            // Project repositories
            Bind<IProjectSettingsModelRepository>().To<ProjectSettingsModelRepository>().InSingletonScope();
            // The interface and the concrete type resolve to one shared repository instance.
            Bind<IDrawingDocumentRepository, DrawingDocumentRepository>().To<DrawingDocumentRepository>().InSingletonScope();
            // One instance serves both as the repository and as its serializer, so what is
            // serialized is the state the repository holds.
            Bind<IVariableUniqueIdModificatorRepository, IVariableUniqueIdModificatorSerializer>().To<VariableUniqueIdModificatorRepository>().InSingletonScope();
            // Transient binding; the device target repository's activation below asks the kernel
            // for all ITargetFileRepository bindings.
            Bind<ITargetFileRepository>().To<DevicePacketFileRepository>();
            // On first resolution, AddDeviceTargets fills the repository with every
            // ITargetFileRepository binding in the kernel. Each of those repositories is created
            // for that call.
            Bind<IDeviceTargetRepository>().To<DeviceTargetRepository>().InSingletonScope()
                .OnActivation((context, repository) => AddDeviceTargets(repository, context.Kernel.GetAll<ITargetFileRepository>()));
            Bind<IObsoleteDeviceTargetRepository>().To<ObsoleteDeviceTargetRepository>().InSingletonScope();
            Bind<IDeviceExtensionTargetRepository>().To<DeviceExtensionTargetRepository>().InSingletonScope();
            Bind<IContainerTemplateRepository>().To<ContainerTemplateRepository>().InSingletonScope();
            Bind<IDescriptionItemRepository>().To<DescriptionItemFileRepository>().InSingletonScope();
            // Both service types share the singleton serializer.
            Bind<IDescriptionItemSerializer, DescriptionItemSerializer>().To<DescriptionItemSerializer>().InSingletonScope();
            Bind<IMappingParameterRepository>().To<MappingParameterRepository>().InSingletonScope();
            Bind<IParametersFromContainersMatchingRepository, IParametersFromContainersMatchingSerializer>().To<ParametersFromContainersMatchingRepository>().InSingletonScope();
            Bind<IUtilitiesPacketRepository>().To<UtilitiesPacketRepository>().InSingletonScope();
            Bind<IDevicesPasswordRepository>().To<DevicesPasswordRepository>().InSingletonScope();
            Bind<ISimulationVariableRepository>().To<SimulationVariableRepository>().InSingletonScope();
            Bind<IDocumentModelSerializer>().To<DocumentModelSerializer>();
            // IDocumentStoreModelVisitor has two bindings. A request for all of them gets both
            // visitors, while a request for a single one fails with more than one matching
            // binding.
            Bind<IDocumentStoreModelVisitor>().To<RenameVariablesInDocumentVisitor>();
            Bind<IDocumentStoreModelVisitor>().To<RemovePhantomVariablesInDocumentVisitor>();
            Bind<IDocumentStoreModelProcessor>().To<AdjustDocumentLocationProcessor>();
            Bind<IElementAdjusterFactory>().To<ElementAdjusterFactory>();
            Bind<IElementStoreModelAdjuster>().To<ElementStoreModelAdjuster>();
            // Built by hand, so the processor gets the singleton settings repository from the
            // kernel. Without a scope, a new processor is made on each request.
            Bind<IUpdateOldProjectCommandProcessor>().ToMethod(context =>
                new RestoreDeviceBytesOrderProcessor(context.Kernel.Get<IProjectSettingsModelRepository>()));

            // Structured text
            Bind<IFunctionRepository, FunctionRepository>().To<FunctionRepository>().InSingletonScope();
            // Like the line above, each of these pairs its interface with its concrete type on one
            // singleton, so either type reaches the same repository.
            Bind<IFunctionBlockRepository, FunctionBlockTemplateRepository>().To<FunctionBlockTemplateRepository>().InSingletonScope();
            Bind<IFunctionMetaDataRepository, FunctionMetaDataRepository>().To<FunctionMetaDataRepository>().InSingletonScope();
            Bind<IFunctionBlockMetaDataRepository, FunctionBlockMetaDataRepository>().To<FunctionBlockMetaDataRepository>().InSingletonScope();
            Bind<ISystemFunctionBlockRepository>().To<SystemFunctionBlockRepository>().InSingletonScope();
            Bind<ISimulationParametersRepository>().To<SimulationParametersRepository>().InSingletonScope();
            Bind<ISystemFunctionBlockSourceLoader>().To<SystemFunctionBlockSourceLoader>();
            Bind<ISystemFunctionSourceLoader>().To<SystemFunctionSourceLoader>();
            Bind<IChangeSourceCodeService>().To<ChangeSourceCodeService>();
            Bind<IInitializeStElementService>().To<InitializeStElementService>();
            Bind<ICheckProgramElementPasswordService>().To<CheckProgramElementPasswordService>();
            Bind<IShowCheckPasswordFormService>().To<ShowCheckPasswordFormService>();
            Bind<IUpdateStComponentOnSchemeService>().To<UpdateStComponentOnSchemeService>();
            // Built by hand with the singleton function repository; the kernel lookup runs on each
            // request because the binding has no scope.
            Bind<IBuildFunctionElementService>().ToMethod(context =>
                new BuildFunctionElementService(context.Kernel.Get<IFunctionRepository>()));
            // Gets the function block repository and the system function block repository, both
            // singletons, from the kernel on each request.
            Bind<IBuildFunctionBlockElementService>().ToMethod(context =>
                new BuildFunctionBlockElementService(context.Kernel.Get<IFunctionBlockRepository>(), context.Kernel.Get<ISystemFunctionBlockRepository>()));

            // Simulation
            Bind<ApplicationLayer.Simulation.IDateTimeProvider>().To<SimulatorDateTimeProvider>().InSingletonScope();
            // The time source is a singleton, like the simulator date provider above it, so every
            // consumer shares one clock.
            Bind<ITimeSource>().To<Adapters.Simulation.TimeSource>().InSingletonScope();

            // Files
            Bind<IReadFromFileService>().To<ReadFromFileService>();
            Bind<IWriteToFileService>().To<WriteToFileService>();
            Bind<ICopyFileService>().To<CopyFileService>();
            Bind<IMoveFileService>().To<MoveFileService>();
            Bind<IDeleteFileService>().To<DeleteFileService>();
            Bind<ICreateDirectoryIfNeeded>().To<CreateDirectoryIfNeeded>();
            Bind<ICheckFileExistenceService>().To<CheckFileExistenceService>();
            Bind<IGetAvailableFileNameService>().To<GetAvailableFileNameService>();
            Bind<IIndexFileNameIfNeededService>().To<IndexFileNameIfNeededService>();
            Bind<IGetFileNamesByPattern>().To<GetFileNamesByPattern>();
            Bind<IExportToFileService>().To<ExportToFileService>();
            Bind<IReadDevicePacketFileService>().To<ReadDevicePacketFileService>();
            Bind<IStructuredTextFileReader>().To<StructuredTextFileReader>();
            Bind<IPackagePathProvider>().To<ContainersVer2.PackagePathResolveService>();
            // Singleton, so paths added through AddTargetPath can be seen by later
            // GetTargetPathByDevValue calls. Separate instances would each start with an empty
            // map.
            Bind<ITargetPathProvider>().To<ContainersVer2.TargetPathProvider>().InSingletonScope();
            Bind<IRunProgramBuilderFile>().To<ContainersVer2.RunProgramBuilderFile>();

            // Dialogs and windows
            Bind<IShowOpenFileDialog>().To<ShowOpenFileDialog>();
            Bind<IShowSaveFileDialog>().To<ShowSaveFileDialog>();
            Bind<IShowSelectFirmwareForm>().To<ShowSelectFirmwareForm>();
            Bind<IShowProgrammingViewService>().To<ShowProgrammingViewService>();
            Bind<IShowViewServices>().To<ShowViewServicesProvider>();
            Bind<IShowStartOnlineDebugView>().To<ShowStartOnlineDebugView>();
            Bind<IShowComponentManager>().To<OnlineResources.ShowComponentManager>();
            Bind<IGenerateElementScreenshot>().To<ApplicationLayer.GenerateElementScreenshot>();

            // Devices
            Bind<IDeviceSettingsPresenterFactory>().To<DeviceSettingsPresenterBuilder>();
            Bind<IDebuggingTransportFactory>().To<DebuggingTransportFactory>();
            Bind<IDeviceInformationReaderServiceFactory>().To<DeviceInformationReaderServiceFactory>();
            Bind<ITargetPlatformRulesFactory>().To<TargetPlatformRulesFactory>();
            // One SCP connection object serves the whole program. Task delays are made per
            // request, while the task launcher is a single shared instance.
            Bind<IScpConnection>().To<EthernetScpConnection>().InSingletonScope();
            Bind<ITaskDelayService>().To<TaskDelayService>();
            Bind<ITaskLauncher>().To<TaskLauncher>().InSingletonScope();

            // Components of the local library and the online base
            Bind<IMetaDataReader>().ToMethod(_ =>
                new MacroMetaDataReader(
                    new FunctionMetaDataReader(
                        new FunctionBlockMetaDataReader(
                            new Jalmenex.DeviceTemplates.InfrastructureLayer.Adapters.DeviceMetaDataReader(
                                new ExternalComponentMetaDataReader()))))).InSingletonScope();
            // The metadata reader above is built once as nested readers: macro wraps function,
            // function wraps function block, function block wraps device, and device wraps
            // external component. The online repository, metadata repository, template repository,
            // status synchronizer and online proxy here have one instance each, while the loaders
            // and the import and export services are transient.
            Bind<IOnlineComponentRepository>().To<OnlineComponentRepository>().InSingletonScope();
            Bind<IComponentMetaDataRepository>().To<ComponentMetaDataRepository>().InSingletonScope();
            // Bound by its concrete type only, so consumers ask for DeviceTemplateRepository
            // itself.
            Bind<DeviceTemplateRepository>().ToSelf().InSingletonScope();
            Bind<IComponentsStatusSynchronizer>().To<ComponentsStatusSynchronizer>().InSingletonScope();
            Bind<IComponentManagerOnlineProxy>().To<ComponentManagerOnlineProxy>().InSingletonScope();
            Bind<IOnlineComponentDeserializer>().To<OnlineResources.OnlineComponentDeserializer>();
            Bind<IReadFileFromServerService>().To<OnlineResources.ReadFileFromServerService>();
            Bind<IOnlineBasePathsProvider>().To<OnlineResources.OnlineBasePathsProvider>();
            Bind<ILoadFileService>().To<Adapters.OnlineResources.LoadFileFromServerService>();
            Bind<IComponentLoader>().To<ComponentLoader>();
            Bind<ILoadComponentMetaDataService>().To<LoadComponentMetaDataService>();
            Bind<ILoadOnlineComponentsToLocalLibraryService>().To<LoadOnlineComponentsToLocalLibraryService>();
            Bind<IInitializeLocalLibraryService>().To<InitializeLocalLibraryService>();
            Bind<IImportComponentsToLocalLibraryService>().To<ImportComponentsToLocalLibraryService>();
            Bind<IExportComponentsFromLocalLibraryService>().To<ExportComponentsFromLocalLibraryService>();
            Bind<ICheckImportDataForCompatibilityService>().To<CheckImportDataForCompatibilityService>();
            Bind<IMinRequiredVersionReader>().To<MinRequiredVersionReader>();

            // Plug-ins and updates
            // Read off the window's thread, so that waiting for it cannot block the continuation.
            Bind<IContentClient>().ToMethod(_ => Task.Run(() =>
                ContentClientFactory.CreateClient(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Content.config"))).Result).InSingletonScope();
            Bind<IAddOnsInstaller>().To<AddOnsInstaller>().InSingletonScope();
            Bind<IPluginManagerDialog>().To<PluginManagerDialog>();
            Bind<IRunUpdateService>().To<RunUpdateService>();
            Bind<IStartProcessService>().To<StartProcessService>();
            Bind<IExclusionListSynchronizer>().To<ExclusionListSynchronizer>();
            // Only the fileName constructor argument is fixed, to the banner history path; the
            // kernel resolves any other constructor argument.
            Bind<FilterInformationMessagesService>().ToSelf()
                .WithConstructorArgument("fileName", JalmenexLogicFolderPath.BannersHistoryPath);
            Bind<ILogger>().To<FileLogger>();

            Bind<ICreateNewProjectService>().To<CreateNewProjectService>();
            Bind<ITruncateNameToMaxLengthService>().To<TruncateNameToMaxLengthService>();
            Bind<IAnalyticsFacade>().To<AnalyticsFacade>();
        }

        /// <summary>
        /// The devices that the program knows: the macro target and the devices whose descriptions
        /// ship with the program, then the devices of the packets installed for the user.
        /// </summary>
        private static void AddDeviceTargets(IDeviceTargetRepository repository, IEnumerable<ITargetFileRepository> targetFileRepositories)
        {
            // Each built-in description stream is loaded and disposed in turn, and the target is
            // added with null as the second DeviceTarget argument.
            foreach (var stream in Brand.Current.GetTargetsSource().GetTargets())
            {
                // using (stream) disposes the stream even when LoadDescription throws. The
                // exception still ends activation of the repository.
                using (stream)
                {
                    repository.AddTarget(new DeviceTarget(DeviceDescription.LoadDescription(stream), null));
                }
            }

            // Installed targets are added after all built-in ones, from each target file
            // repository in turn. How a repeated model is handled is up to AddTarget.
            foreach (var target in targetFileRepositories.SelectMany(item => item.LoadAllTargets()))
            {
                repository.AddTarget(target);
            }
        }
    }
}
