/*
 * Handles build and project-settings commands for a device add-on. A build takes the first scheme
 * document and rejects duplicate variable names. It then starts compilation in the background and
 * returns success at once, so the outcome arrives later on the event aggregator as a
 * ProjectVariablesBuildCompletedEvent or a BuildProcessFailedEvent. During compilation, device
 * discovery is paused and domain-event handlers are registered, so ST functions and function
 * blocks are compiled into one shared compiled-program network repository. Afterwards the
 * variables are split by kind, and each variable is paired with its index in the generated
 * program.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CommandProcessor;
using DomainTemplates;
using Nevron.Diagram;
using Jalmenex.ExternalInterfaces;
using Jalmenex.Compiling;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.ST;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Compilers;
using ProgramRelayFBD.DomainLayer.Events;
using ProgramRelayFBD.DomainLayer.ST;
using ProgramRelayFBD.DomainLayer.ST.Events;
using ProgramRelayFBD.DomainLayer.VariableDescriptors;
using ProgramRelayFBD.Helper;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Master;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ST;
using ProgramRelayFBD.Properties;
using ProgramRelayFbd.Messages;
using ProgramRelayFbd.Messages.CommandResults;
using ProgramRelayFbd.Messages.Commands;
using ProgramRelayFbd.Messages.Events.ProjectBuilding;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.AddOns
{
    internal class JalmenexDeviceConfigurationProcessor : BaseCommandProcessor
    {
        /// <summary>
        /// Not null-checked, unlike the aggregator and ST repositories, although both command
        /// handlers dereference it.
        /// </summary>
        readonly FormPresenter _mainPresenter;
        readonly IEventAggregator _eventAggregator;
        readonly IFunctionRepository _stFunctionRepo;
        readonly IFunctionBlockRepository _stFunctionBlockRepo;
        readonly ICommandProcessor _stContextProcessor;
        /// <summary>
        /// Not null-checked; it is handed as is to the function-block building handler.
        /// </summary>
        readonly ISystemFunctionBlockRepository _systemFunctionBlockRepo;

        public JalmenexDeviceConfigurationProcessor(FormPresenter mainPresenter, IEventAggregator eventAggregator,
            IFunctionRepository stFunctionRepo, IFunctionBlockRepository stFunctionBlockRepo,
            ICommandProcessor stContextProcessor, ISystemFunctionBlockRepository systemFunctionBlockRepo,
            BaseCommandProcessor next = null)
            : base(next)
        {
            _mainPresenter = mainPresenter;
            _eventAggregator = eventAggregator ?? throw new ArgumentNullException(nameof(eventAggregator));
            _stFunctionRepo = stFunctionRepo ?? throw new ArgumentNullException(nameof(stFunctionRepo));
            _stFunctionBlockRepo = stFunctionBlockRepo ?? throw new ArgumentNullException(nameof(stFunctionBlockRepo));
            _stContextProcessor = stContextProcessor ?? throw new ArgumentNullException(nameof(stContextProcessor));
            _systemFunctionBlockRepo = systemFunctionBlockRepo;
        }

        /// <summary>
        /// Dispatches on the runtime type of the command; any other command throws
        /// UnhandledCommandException.
        /// </summary>
        protected override CommandResult HandleCommand(Command command) =>
            command switch
            {
                BuildProjectCommand => HandleBuildProjectCommand(),
                GetProjectSettingsCommand => HandleGetProjectSettingsCommand(),
                _ => throw new UnhandledCommandException(command)
            };

        private CommandResult HandleGetProjectSettingsCommand()
        {
            // Reads the presenter's current device description on every call and converts it into
            // project settings.
            var projectSettings = DeviceDescriptionTranslator.ConvertTo(_mainPresenter.GetDeviceDescription());
            return new GetProjectSettingsResult(projectSettings);
        }

        private CommandResult HandleBuildProjectCommand()
        {
            // Only the first scheme document is built; with none, the command throws before any
            // compilation starts.
            var projectDocument =
                _mainPresenter.GetSchemeDocuments().FirstOrDefault() ??
                throw new InvalidOperationException(Resources.ProjectNotDefined);

            // Runs before the task starts, so a duplicate-name error reaches the caller as an
            // exception rather than as a BuildProcessFailedEvent.
            CheckVariableNamesUniqueness(projectDocument);

            // A fresh repository for each build; it is handed to the collection step and read
            // afterwards to publish the variables.
            var variableInfoRepo = new VariableInfoRepository(null);
            var runCompilationTask = CompileProjectAsync(projectDocument, variableInfoRepo);
            // The task is not awaited, so the command reports success immediately. Only a faulted
            // task publishes a failure, and a canceled one publishes nothing. Flatten and
            // GetBaseException unwrap nested AggregateExceptions, so the event carries the
            // innermost message.
            runCompilationTask.ContinueWith(t =>
                _eventAggregator.Publish(new BuildProcessFailedEvent(t.Exception.Flatten().GetBaseException().Message)),
                    TaskContinuationOptions.OnlyOnFaulted);
            return SuccessfulResult.Instance;
        }

        private static IEnumerable<VariableData> GetStandardVariables(IVariableInfoRepository variableInfoRepo) =>
            variableInfoRepo.GetAll().OfType<StandardVariableInfo>()
                                     .Select(VariableTranslator.To);

        private static IEnumerable<VariableData> GetNetworkVariables(IVariableInfoRepository variableInfoRepo) =>
            variableInfoRepo.GetAll().OfType<NetworkVariableInfo>()
                                     .Select(VariableTranslator.To);

        /// <summary>
        /// Groups remote variables by the name of their device model. For example, two variables on
        /// device A and one on device B give (A, two items) and (B, one item).
        /// </summary>
        private static IEnumerable<(string, VariableData[])> GetRemoteVariables(IVariableInfoRepository variableInfoRepo) => 
            variableInfoRepo.GetAll().OfType<RemoteNetworkVariableInfo>().ToList().GroupBy(item => item.VariableModel.DeviceModelInfo.Name)
                                                                          .Select(item => (item.Key, 
                                                                                           item.Select(VariableTranslator.To).ToArray()));

        private static void CheckVariableNamesUniqueness(DrawingDocument projectDocument)
        {
            // Collects each name that occurs more than once, listed a single time. For example,
            // names X, Y, X yield only X, and the message lists the names one per line.
            var booleanVariablesForCheck = projectDocument.ManagerInfoVariables.GetVariables()
                                                                               .GroupBy(item => item.NameVariable)
                                                                               .Where(item => item.Count() > 1)
                                                                               .Select(item => item.Key)
                                                                               .ToArray();
            if (booleanVariablesForCheck.Length != 0)
                throw new InvalidOperationException(string.Format(Resources.VariablesHaveSameNames,
                    string.Join(Environment.NewLine, booleanVariablesForCheck)));
        }

        private async Task CompileProjectAsync(DrawingDocument projectDocument, IVariableInfoRepository variableInfoRepo)
        {
            // Shared by the presenter's compilation runner and the collection step, and disposed
            // in finally.
            var compileCancellation = new CancellationTokenSource();
            var belongingSpecification = new VariableBelongsToProjectDocumentSpecification(projectDocument.UniqueId);
            try
            {
                // Discovery is stopped before compiling. Because this call is inside try, the
                // finally restarts discovery even when stopping or compiling fails.
                await _mainPresenter.EndDiscoveringDevices().WithAggregatedExceptions();
                var view = projectDocument.GetMainView() as DrawingView;
                var compiler = projectDocument.CreateCompiler(view);
                var collectCompiledProjectVariables = new CollectCompiledProjectVariablesService();
                var compiledProgramNetworkRepo = new CompiledProgramNetworkRepository();
                // These handlers and the CompilationStartedEvent handler share
                // compiledProgramNetworkRepo, so the functions and function blocks built during
                // compilation end up in one repository.
                var functionBuildingStartedHandler = new StFunctionBuildingStartedEventHandler(_stFunctionRepo, compiledProgramNetworkRepo);
                var systemFunctionBuildingStartedHandler =
                    new StFunctionBlockBuildingStartedEventHandler(_stFunctionBlockRepo, compiledProgramNetworkRepo, _systemFunctionBlockRepo);

                var compileAllFunctions = new CompileProgramService(_stContextProcessor);
                // The registrations are scoped to this using block, so the handlers react only to
                // events raised during this compilation.
                using (DomainEvents.RegisterHandler<FunctionBuildingStartedEvent>(functionBuildingStartedHandler.Handle)
                                   .Union(DomainEvents.RegisterHandler<FunctionBlockBuildingStartedEvent>(systemFunctionBuildingStartedHandler.Handle))
                                   .Union(DomainEvents.RegisterAsyncHandler<CompilationStartedEvent>(ev =>
                                   {
                                       // Compiles synchronously, then returns an already completed
                                       // task to fit the async handler signature.
                                       compileAllFunctions.Compile(ev.LogicGenerator, compiledProgramNetworkRepo);
                                       return Task.FromResult(false);
                                   })))
                {
                    var compilationResult = await _mainPresenter
                                                  .RunCompilationTask(() => collectCompiledProjectVariables.Collect(compiler, variableInfoRepo, belongingSpecification, compileCancellation.Token),
                                                                      compileCancellation)
                                                  .WithAggregatedExceptions();
                    // Materialized because it is enumerated twice below, once for the device names
                    // and once for the variable arrays.
                    var remoteVariables = GetRemoteVariables(variableInfoRepo).ToList();
                    // Materialized so that the GUIDs and indices come from a single pass. The
                    // standard and network sequences are passed lazily and read from the
                    // repository when they are consumed.
                    var variables = To(variableInfoRepo.GetAll(), compilationResult.Program).ToList();
                    _eventAggregator.Publish(new ProjectVariablesBuildCompletedEvent(GetStandardVariables(variableInfoRepo),
                                                                                     GetNetworkVariables(variableInfoRepo),
                                                                                     remoteVariables.Select(item => item.Item1),
                                                                                     remoteVariables.Select(item => item.Item2),
                                                                                     variables.Select(item => item.Item1),
                                                                                     variables.Select(item => item.Item2)));
                }
            }
            finally
            {
                compileCancellation.Dispose();
                _mainPresenter.BeginDiscoveringDevices();
            }
        }


        private static IEnumerable<(Guid, int)> To(IEnumerable<Jalmenex.ProgrammableRelay.IVariableDescriptor> variableDescriptors, Jalmenex.ProgrammableRelay.ProgramCode program)
        {
            // Maps each generator variable id to its position; for example, ids a, b, c give a→0,
            // b→1, c→2. A duplicate id makes ToDictionary throw.
            var variableDictionary = program.Generator.GetVariables()
                                                      .Select((variable, i) => (variable.Id, i))
                                                      .ToDictionary(item => item.Id, item => item.i);

            // Lazily pairs each descriptor's UniqueId with the index of the variable it resolves
            // to in this program, so a descriptor resolving to c yields (UniqueId, 2). An id that
            // is missing from the map throws KeyNotFoundException during enumeration.
            foreach (var (io, variable) in from item in variableDescriptors
                                           select (item, item.GetVariable(program)))
            {
                yield return (io.UniqueId, variableDictionary[variable.Id]);
            }
        }
    }
}
