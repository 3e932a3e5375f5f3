/*
 * Writes the user program to the device from inside a modal programming dialog. WriteUserProgram
 * hooks the view's load event, shows the dialog, and returns a task that completes once OnViewLoad
 * has finished. OnViewLoad builds the container, compiler-file and CRC collaborators fresh for
 * each run and updates the algorithm parameters. It then runs the write while handlers for the
 * compilation-completed and CRC-calculated events are registered. Failures become messages on the
 * message adapter. The dialog is always closed, with Yes only on success, and that outcome becomes
 * the task's boolean result.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Forms;
using DomainTemplates;
using Jalmenex.DeviceContainersVer2;
using Jalmenex.DeviceContainersVer2.ValueObjects;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.ContainersVer2.Events;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2.Builder;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.Compilers;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Events;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Master;
using ProgramRelayFBD.InfrastructureLayer.ContainersVer2;
using ProgramRelayFBD.Properties;
using CommandProcessor;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Exceptions;
using ProgramRelayFBD.Behaviors;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2
{
    public sealed class ExternalBuildingEnvironment : IBuildEnvironment
    {
        private readonly IFormView _mainView;
        private readonly IWriteCurrentProgramService _writeCurrentProgram;
        private readonly GenerateContainerInstancesService _generateContainerInstances;
        private readonly IMappingParameterRepository _networkVariableToParameterDataRepository;
        private readonly IAdditionalFileRecordRepository _additionalFileRecordRepository;
        private readonly IUpdateLinkNodesService _updateLinkNodesService;
        private readonly IProjectSettingsModelRepository _projectSettingsModelRepo;
        private readonly IDeviceDescriptionRepository _deviceDescriptionRepository;
        private readonly IContainerTemplateRepository _containerTemplateRepository;
        private readonly IVariableUniqueIdModificatorRepository _variableUniqueIdModificatorRepository;
        /// <summary>
        /// Created internally and shared by the parameter updater and the CRC handler on every run.
        /// </summary>
        private readonly FindDescriptorSectionService _findDescriptorSectionService;
        private readonly Jalmenex.DeviceContainersVer2.Services.IDescriptionItemSerializer _descriptionItemSerializer;

        /// <summary>
        /// Only the program writer and the id modificator repository are null-checked; the other
        /// dependencies are stored as given.
        /// </summary>
        internal ExternalBuildingEnvironment(
            IWriteCurrentProgramService writeCurrentProgram,
            IFormView mainView,
            GenerateContainerInstancesService generateContainerInstances,
            IMappingParameterRepository networkVariableToParameterDataRepository,
            IAdditionalFileRecordRepository additionalFileRecordRepository,
            IUpdateLinkNodesService updateLinkNodesService,
            IProjectSettingsModelRepository projectSettingsModelRepo,
            IDeviceDescriptionRepository deviceDescriptionRepository,
            IContainerTemplateRepository containerTemplateRepository,
            IVariableUniqueIdModificatorRepository variableUniqueIdModificatorRepository,
            Jalmenex.DeviceContainersVer2.Services.IDescriptionItemSerializer descriptionItemSerializer)
        {
            _writeCurrentProgram = writeCurrentProgram ?? throw new ArgumentNullException(nameof(writeCurrentProgram));
            _mainView = mainView;
            _generateContainerInstances = generateContainerInstances;
            _networkVariableToParameterDataRepository = networkVariableToParameterDataRepository;
            _additionalFileRecordRepository = additionalFileRecordRepository;
            _updateLinkNodesService = updateLinkNodesService;
            _projectSettingsModelRepo = projectSettingsModelRepo;
            _deviceDescriptionRepository = deviceDescriptionRepository;
            _containerTemplateRepository = containerTemplateRepository;
            _variableUniqueIdModificatorRepository = variableUniqueIdModificatorRepository ?? throw new ArgumentNullException(nameof(variableUniqueIdModificatorRepository));
            _descriptionItemSerializer = descriptionItemSerializer;
            _findDescriptorSectionService = new FindDescriptorSectionService();
        }

        /// <summary>
        /// The messenger must also be an IMessageAdapter, or ArgumentException is thrown. A null
        /// view throws ArgumentNullException.
        /// </summary>
        public Task<bool> WriteUserProgram(BaseCompiler compiler, IProgrammingController programmingController, IProgrammingView programmingView, DeviceDescription deviceDescription, IEnumerable<IConfigurationParameters> configurationParameters,  IMessageStreamOut messenger)
        {
            if (programmingView == null) throw new ArgumentNullException(nameof(programmingView));
            if (!(messenger is IMessageAdapter messageAdapter)) throw new ArgumentException(nameof(messenger));

            TaskCompletionSource<bool> taskSource = new TaskCompletionSource<bool>();
            // The subscription is made before ShowDialog so the write starts when the dialog
            // loads, not before it exists.
            programmingView.SubscribeToLoadEvent((sender, eventArgs) => OnViewLoad(programmingView, compiler, messageAdapter, taskSource));

            // The dialog is modal and owned by the main window; OnViewLoad closes it when the
            // write ends.
            programmingView.ShowDialog(_mainView.Window);

            return taskSource.Task;
        }

        /// <summary>
        /// An async void handler, so every failure is caught here and reported. The result starts
        /// at No so that every failure path closes the dialog with No.
        /// </summary>
        private async void OnViewLoad(IProgrammingView view, BaseCompiler compiler, IMessageAdapter messenger, TaskCompletionSource<bool> taskCompletionSource)
        {
            var result = DialogResult.No;
            try
            {
                // Repositories and handlers are rebuilt on each load, so no container state
                // carries over between writes.
                var containerRepository = new ContainerRepository(
                    _containerTemplateRepository,
                    new DescriptionItemFileRepository(_descriptionItemSerializer),
                    _deviceDescriptionRepository,
                    _descriptionItemSerializer);
                var drawingDocumentDataBuilder = new BuildCompilerFilesService(_generateContainerInstances, _additionalFileRecordRepository,
                    _updateLinkNodesService, _deviceDescriptionRepository, containerRepository);
                var remoteSlaveRepo = new RemoteSlaveDeviceRepository(_projectSettingsModelRepo);
                var compilationCompletedEventHandler = new CompilationCompletedEventHandler(drawingDocumentDataBuilder, _additionalFileRecordRepository, new WriteToFileService(), remoteSlaveRepo,
                    compiler, _networkVariableToParameterDataRepository, _deviceDescriptionRepository, containerRepository, _variableUniqueIdModificatorRepository);

                var aParametersCreator = new UpdateAlgorithmParametersToLogicContainerService(
                    containerRepository,
                    _findDescriptorSectionService,
                    _deviceDescriptionRepository,
                    _projectSettingsModelRepo);

                var programCrcLogic =
                    new ProgramCrcCalculatedEventHandler(
                        containerRepository,
                        _findDescriptorSectionService,
                        _deviceDescriptionRepository,
                        _mainView.Presenter);

                // Runs before the event handlers are registered and before the write starts.
                aParametersCreator.Update();
                // Both registrations are disposed together when the using block exits, whether the
                // write finishes or throws, so they do not stay active for later writes.
                using (DomainEvents.RegisterAsyncHandler<CompilationCompletedEvent>(compilationCompletedEventHandler.Handle)
                    .Union(DomainEvents.RegisterHandler<ProgramCrcCalculatedEvent>(programCrcLogic.Handle)))
                {
                    // Failures arrive here as AggregateException and are unwrapped in the catch
                    // block below.
                    await _writeCurrentProgram.WriteProgramAsync(compiler, view).WithAggregatedExceptions();
                }

                // Reached only when the write completes without an exception.
                result = DialogResult.Yes;
            }
            catch (AggregateException error)
            {
                // Flattening and taking the base exception yields the innermost single failure
                // that the switch below dispatches on.
                var exception = error.Flatten().GetBaseException();
                switch (exception)
                {
                    // A cancellation is reported as a plain notice, with no error details.
                    case OperationCanceledException _:
                        messenger.WriteMessage(Resources.UserProgramLoadingWasCanceled);
                        break;
                    case CompilerException compilerException:
                        // Compiler errors are first handed to the main view's handler, then the
                        // user is told to fix them before writing.
                        new CompilerExceptionHandler(_mainView).Handle(compilerException, compiler);
                        messenger.WriteMessage(Resources.ST_RemoveCompilerErrorsBeforeWriting);
                        break;
                    case DeviceOfflineException _:
                    // Device, connection and Modbus errors are shown using their own message text.
                    case ScpException _:
                    case ModbusException _:
                        messenger.WriteMessage(exception.Message);
                        break;
                    case GeneratorException _:
                        // Generator failures are reported with the text saying the unique id range
                        // is exhausted.
                        messenger.WriteMessage(exception.GetBaseException(), Resources.UidRangeExhaustedError);
                        break;
                    case ContractException _:
                        // Reports the inner exception. If there is none, both arguments are null.
                        messenger.WriteMessage(exception.InnerException?.GetBaseException(), exception.InnerException?.Message);
                        break;
                    case VariableHasReferencesFromVisualizationAndMasterModbusException _:
                        messenger.WriteMessage(Resources.CantUseVariableForModbusAndVisualization);
                        break;
                    default:
                        messenger.WriteMessage(exception.GetBaseException(), exception.Message);
                        break;
                }
            }
            catch (Exception exception)
            {
                // Covers exceptions that did not arrive wrapped in an AggregateException.
                messenger.WriteMessage(exception.GetBaseException(), exception.Message);
            }
            finally
            {
                // The view is closed first, then the task is completed. TrySetResult returns false
                // rather than throwing if the task was already completed by an earlier load.
                view.Close(result);
                taskCompletionSource.TrySetResult(result == DialogResult.Yes);
            }
        }
    }
}
