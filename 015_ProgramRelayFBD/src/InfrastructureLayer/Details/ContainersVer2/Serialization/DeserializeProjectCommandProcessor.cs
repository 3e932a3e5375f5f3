/*
 * Opens a saved project as a drawing document and shows it in a new tab of the main view. Handle
 * compacts the large object heap and registers two domain event handlers that live only for this
 * load. It then reads a JSON-format project itself or passes the command to the next processor in
 * the chain. The JSON path restores the ST functions and function blocks first, then the shared
 * drawing document repository, and then hands off to the Ver2 processor. Last, it loads
 * visualization data or updates retain variables, depending on the device family. Any failure on
 * the JSON path clears the shared repository before the exception is rethrown.
 */
using System.Linq;
using System.Runtime;
using System.Threading.Tasks;
using DomainTemplates;
using Microsoft.Extensions.Options;
using Jalmenex.DeviceContainersVer2;
using Jalmenex.DeviceContainersVer2.Services;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ProgrammableRelay.ContainersVer2;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.ApplicationLayer.ProjectSerialization;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Events;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ST;
using ProgramRelayFBD.InfrastructureLayer.ContainersVer2;
using ProgramRelayFBD.Properties;
using ProgramRelayFBD.Proxies;
using System;
using GC = System.GC;

namespace ProgramRelayFBD.InfrastructureLayer.Details.ContainersVer2.Serialization
{
    /// <summary>
    /// One link in a chain of open-project processors: it handles JSON storage itself and forwards
    /// every other format to the optional next link.
    /// </summary>
    internal sealed class DeserializeProjectCommandProcessor
        : IOpenProjectCommandProcessor<OpenProjectCommand>
    {
        /// <summary>
        /// Builds the final document from the Ver2 command, once the shared repositories have been
        /// filled by DeserializeAsJson.
        /// </summary>
        private readonly IOpenProjectCommandProcessor<OpenProjectCommandVer2> _openJsonFormat;
        /// <summary>
        /// When null, a non-JSON command yields no document and no tab.
        /// </summary>
        private readonly IOpenProjectCommandProcessor<OpenProjectCommand> _next;
        /// <summary>
        /// Shared state: filled by Deserialize during a JSON load and emptied again if that load
        /// throws.
        /// </summary>
        private readonly DrawingDocumentRepository _drawingDocumentRepository;
        private readonly IFunctionSerializer _stFunctionSerializer;
        private readonly IFunctionBlockSerializer _stFunctionBlockSerializer;
        private readonly IProjectSettingsModelRepository _projectSettingsModelRepository;
        private readonly ISerializationView _mainView;
        /// <summary>
        /// Not run here; LoadStProgram queues it on the command's serialization presenter.
        /// </summary>
        private readonly ICommand _initializeProgramAfterDeserializationCommand;
        private readonly IDescriptionItemSerializer _descriptionItemSerializer;

        public DeserializeProjectCommandProcessor(
            IOpenProjectCommandProcessor<OpenProjectCommandVer2> openJsonFormat,
            DrawingDocumentRepository drawingDocumentRepository,
            ISerializationView mainView,
            IFunctionSerializer stFunctionSerializer,
            IFunctionBlockSerializer stFunctionBlockSerializer,
            IProjectSettingsModelRepository projectSettingsModelRepository,
            ICommand initializeProgramAfterDeserializationCommand,
            IDescriptionItemSerializer descriptionItemSerializer,
            IOpenProjectCommandProcessor<OpenProjectCommand> next = null)
        {
            // Only openJsonFormat, mainView and projectSettingsModelRepository are checked for
            // null; the other dependencies are stored as given.
            _openJsonFormat = openJsonFormat ?? throw new ArgumentNullException(nameof(openJsonFormat));
            _next = next;
            _drawingDocumentRepository = drawingDocumentRepository;
            _mainView = mainView ?? throw new ArgumentNullException(nameof(mainView));
            _stFunctionSerializer = stFunctionSerializer;
            _stFunctionBlockSerializer = stFunctionBlockSerializer;
            _projectSettingsModelRepository =
                projectSettingsModelRepository ?? throw new ArgumentNullException(nameof(projectSettingsModelRepository));
            _initializeProgramAfterDeserializationCommand = initializeProgramAfterDeserializationCommand;
            _descriptionItemSerializer = descriptionItemSerializer;
        }

        public async Task<DrawingDocument> Handle(OpenProjectCommand command)
        {
            // CompactOnce makes the next full blocking collection compact the large object heap,
            // and the setting then reverts to Default; the explicit Collect performs that
            // compaction before the project is loaded.
            GCSettings.LargeObjectHeapCompactionMode = GCLargeObjectHeapCompactionMode.CompactOnce;
            GC.Collect();

            // The template repository and the two find services are created once per Handle and
            // shared by every event handled during this load.
            var containerTemplateRepo = new ContainerTemplateRepository(
                new DescriptionItemFileRepository(_descriptionItemSerializer), _descriptionItemSerializer,
                Options.Create(new ContainerTemplateRepositorySettings()));
            var findDescriptorSectionService = new FindDescriptorSectionService();
            var findParameterPropertyService = new FindParameterPropertyService(new FindPropertySectionService());

            // Disposing these registrations at the end of the using blocks means the handlers
            // react only to events raised while this command is processed; each handler is built
            // per event and captures the current command.
            using (DomainEvents.RegisterAsyncHandler<VariableReferenceGroupCreatedEvent>(async ev =>
                       await new VariableReferenceGroupCreatedEventHandler(containerTemplateRepo,
                               new DeviceDescriptionRepository(ev.DeviceDescription, _projectSettingsModelRepository),
                               findDescriptorSectionService, findParameterPropertyService, ev.VariableInfoRepository,
                               command)
                           .Handle(ev)))
            using (DomainEvents.RegisterAsyncHandler<ContainerChangedEvent>(async ev =>
                       await new ContainerChangedEventHandler(containerTemplateRepo,
                           new DeviceDescriptionRepository(ev.DeviceDescription, _projectSettingsModelRepository),
                           findDescriptorSectionService,
                           new LinkerEntriesRepository(
                               await new LinkerDescriptionItemRepository(
                                       new DescriptionItemFileRepository(_descriptionItemSerializer),
                                       ev.DeviceDescription.DeviceFamily as ContainersVer2System,
                                       Options.Create(new LinkerDescriptionItemRepositorySettings()))
                                   .LoadLinkDescriptionItemsAsync()), findParameterPropertyService,
                           new TypeConverterProvider(),
                           command
                           ).Handle(ev)))
            {
                // The JSON format is handled locally, any other format goes to _next, and with no
                // _next the result is null.
                var projectDocument =
                    command.StorageFormat == StorageFormat.Json
                        ? await DeserializeAsJson(command).WithAggregatedExceptions()
                        : _next != null
                            ? await _next.Handle(command).WithAggregatedExceptions()
                            : null;

                // A null document means no processor in the chain could open the file, so no tab
                // is added.
                if (projectDocument == null)
                    return null;

                _mainView.Presenter.AddTabOfProjectDocument(projectDocument, Resources.TitleProject);

                return projectDocument;
            }
        }

        private async Task<DrawingDocument> DeserializeAsJson(OpenProjectCommand command)
        {
            try
            {
                // Status text shown while the files are read.
                command.ProgressPresenter.Text = Resources.ReadProjectFileText;

                // Built per load from the shared repository, the view's visualization module and
                // the two ST serializers.
                var persistencyManager = new JsonPersistencyManager(
                    _drawingDocumentRepository,
                    _mainView.Presenter.VisualizationModule, _stFunctionSerializer,
                    _stFunctionBlockSerializer);

                // The ST functions and function blocks are restored before the drawing repository
                // is deserialized.
                await LoadStProgram(command, persistencyManager).WithAggregatedExceptions();
                var serializedDocument =
                    await (persistencyManager.LoadDrawingDocumentRepository(command.FileName)).WithAggregatedExceptions();
                _drawingDocumentRepository.Deserialize(serializedDocument);

                // The proxy is disposed when this method exits, whether it returns or throws.
                using var dynamicInOut = new DynamicInOutProxy();

                var projectDocument =
                    await _openJsonFormat.Handle(new OpenProjectCommandVer2(command, dynamicInOut)).WithAggregatedExceptions();

                // Families with a visualization module load visualization data, other
                // ContainersVer2 families update retain variables, and any other family gets
                // neither step.
                if (projectDocument.DeviceDescription.DeviceFamily.HasVisualizationModule())
                {
                    var visualizationModule =
                        command.LoadVisualizationModuleService.LoadVisualizationModule("Jalmenex.Visualization.dll",
                            "Jalmenex.Visualization.VisualizationAdapter");

                    var serializedVisualizationRepository =
                        await persistencyManager.LoadVisualizationRepository(command.FileName)
                            .WithAggregatedExceptions();
                    // A project with no stored visualization data leaves the loaded module
                    // untouched.
                    if (serializedVisualizationRepository != null)
                    {
                        try
                        {
                            visualizationModule.DeserializeFromJson(serializedVisualizationRepository);
                        }
                        catch (InvalidOperationException e)
                        {
                            // Only InvalidOperationException is converted, keeping its message;
                            // any other exception reaches the outer catch unchanged.
                            throw new VisualizationLibNotFoundException(e.Message);
                        }
                    }
                }
                else if (projectDocument.DeviceDescription.DeviceFamily is ContainersVer2System)
                {
                    // The document's application version string is parsed by System.Version, so a
                    // malformed string throws here and triggers the cleanup below.
                    var updateRetainVariablesService =
                        new UpdateVariablesRetainService(new System.Version(projectDocument.VersionApplication));

                    // Only entries of type VariableInfo are passed; other variable kinds are
                    // skipped.
                    updateRetainVariablesService.Update(projectDocument.ManagerInfoVariables
                        .GetVariables()
                        .OfType<VariableInfo>());
                }

                return projectDocument;
            }
            catch (System.Exception)
            {
                // Emptying the shared repository prevents a half-loaded project from remaining;
                // the bare throw keeps the original stack trace.
                _drawingDocumentRepository.Clear();
                throw;
            }
        }

        private async Task LoadStProgram(OpenProjectCommand command,
            JsonPersistencyManager persistencyManager)
        {
            // Each ST part is optional; a null result skips that serializer.
            var serializedFunctions = await persistencyManager.LoadStFunctions(command.FileName).WithAggregatedExceptions();
            if (serializedFunctions != null)
                _stFunctionSerializer.Deserialize(serializedFunctions);

            var serializedFunctionBlocks = await persistencyManager.LoadStFunctionBlocks(command.FileName).WithAggregatedExceptions();
            if (serializedFunctionBlocks != null)
                _stFunctionBlockSerializer.Deserialize(serializedFunctionBlocks);

            // The initialization command is queued even when neither ST part was present.
            command.SerializationPresenter.AddDeserializationCommand(_initializeProgramAfterDeserializationCommand);
        }
    }
}
