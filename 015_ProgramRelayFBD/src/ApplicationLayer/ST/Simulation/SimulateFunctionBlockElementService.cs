/*
 * Simulates a function block element on the scheme. Each instance's state is sent to the ST
 * context processor, and the returned values are written back into the program's generated
 * instances. Initialize builds the element while a handler for instance-called events is
 * registered, so nested calls reported during the build are simulated at once; contract failures
 * become compiler errors tied to the element. RunStep loads inputs into the owner instance,
 * simulates the owner and all instances reachable through instance-typed variables in one command,
 * and then copies the outputs to temporary variables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using CommandProcessor;
using DomainTemplates;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.Simulation;
using ProgramRelayFBD.DomainLayer.ST;
using ProgramRelayFBD.DomainLayer.ST.Events;
using ProgramRelayFBD.DomainLayer.Simulation;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using STContext.Messages;
using STContext.Messages.Commands;
using STContext.Messages.CommandResults;
using Jalmenex.General;
using Jalmenex.Compiling;

namespace ProgramRelayFBD.ApplicationLayer.ST.Simulation
{
    using IDateTimeProvider = ProgramRelayFBD.ApplicationLayer.Simulation.IDateTimeProvider;

    public class SimulateFunctionBlockElementService
    {
        readonly ICommandProcessor _stContextProcessor;
        readonly GenerateFbVariableInitializationService _generateFbVariableInitialization;
        readonly LoadFbOutputsToTemporalVariablesService _loadFbOutputsToTempVariablesService;
        readonly IFunctionBlockRepository _functionBlockRepo;
        readonly ISystemFunctionBlockRepository _standardFunctionBlockRepo;
        readonly ITimeSource _timeSource;
        readonly IDateTimeProvider _dateTimeProvider;

        public SimulateFunctionBlockElementService(ICommandProcessor stContextProcessor,
            IFunctionBlockRepository functionBlockRepo,
            ISystemFunctionBlockRepository standardFunctionBlockRepo,
            ITimeSource timeSource, IDateTimeProvider dateTimeProvider)
        {
            _stContextProcessor = stContextProcessor ?? throw new ArgumentNullException(nameof(stContextProcessor));
            // One initialization service is created here and handed to the outputs loader, so both
            // work through the same object.
            _generateFbVariableInitialization = new GenerateFbVariableInitializationService();
            _loadFbOutputsToTempVariablesService = new LoadFbOutputsToTemporalVariablesService(_generateFbVariableInitialization);
            _functionBlockRepo = functionBlockRepo ?? throw new ArgumentNullException(nameof(functionBlockRepo));
            _standardFunctionBlockRepo = standardFunctionBlockRepo;
            _timeSource = timeSource;
            _dateTimeProvider = dateTimeProvider;
        }

        public void Initialize(StFunctionBlockElement element, ProgramCode program,
            ICompiledProgramNetworkRepository compiledFunctionRepo, IBuildFunctionBlockElementService buildFunctionBlockElement)
        {
            try
            {
                // Disposing the registration when the using block ends limits the handler to
                // events raised during this Build call.
                using (DomainEvents.RegisterHandler<FunctionBlockInstanceCalledEvent>(ev =>
                           HandleFunctionBlockInstanceCalledEvent(ev, program, element.FunctionBlockUId)))
                {
                    buildFunctionBlockElement.Build(element, program, compiledFunctionRepo);
                }
            }
            catch (ContractException exc)
            {
                // Only the innermost exception's message is kept; the element is attached so the
                // compiler error points at it.
                throw new CompilerException(exc.GetBaseException().Message, new[] { element }, ClassError.None);
            }
        }

        public void RunStep(StFunctionBlockElement element, ProgramCode program)
        {
            var ownerInstance = program.ListBlockInstance[element];

            void SendVariablesToStContext()
            {
                // This is a breadth-first walk. It starts at the owner, and for each instance it
                // enqueues the ids held in that instance's instance-typed variables. For example,
                // owner 3 holding nested instances 5 and 7 gives the order 3, 5, 7. There is no
                // visited set, so an id reachable twice is listed twice.
                List<int> instancesToExecute = new();
                Queue<int> instancesToVisit = new();

                instancesToVisit.Enqueue(ownerInstance.InstanceId);
                while (instancesToVisit.Count > 0)
                {
                    int instanceId = instancesToVisit.Dequeue();
                    instancesToExecute.Add(instanceId);

                    var instance = program.Generator.Instances[instanceId];
                    foreach (string variableFb in GetVariableAsInstanceNames(instance.Template.Name))
                    {
                        // The simulator value of an instance-typed variable holds the nested
                        // instance's id and is converted to int.
                        int nextInstanceId = Convert.ToInt32(instance.GetSimulatorVariableValueByName(variableFb));
                        instancesToVisit.Enqueue(nextInstanceId);
                    }
                }

                SimulateFunctionBlockInstances(instancesToExecute, program, element.FunctionBlockUId, ownerInstance.InstanceId);
            }

            var templateFb = _functionBlockRepo.LoadByUniqueId(element.FunctionBlockUId);

            // Inputs are written first because the simulation command sends the instance state;
            // outputs are loaded only after the results have been written back.
            _generateFbVariableInitialization.InitializeFromStackByInputs(templateFb.Inputs, ownerInstance, program);
            SendVariablesToStContext();
            _loadFbOutputsToTempVariablesService.Load(element, program, ownerInstance, templateFb.Outputs);
        }

        /// <summary>
        /// Returns the names of variables typed as function block instances. User function blocks
        /// are searched first, then system ones; a name found in neither throws
        /// InvalidOperationException.
        /// </summary>
        IEnumerable<string> GetVariableAsInstanceNames(string functionBlockTemplateName)
        {
            var functionBlockByName = _functionBlockRepo.LoadByName(functionBlockTemplateName);
            if (functionBlockByName != null)
            {
                return functionBlockByName.Variables
                    .OfType<VariableAsFbInstance>()
                    .Select(variable => variable.Name);
            }

            var standardFunctionBlockName = _standardFunctionBlockRepo.LoadByName(functionBlockTemplateName)
                ?? throw new InvalidOperationException();
            return standardFunctionBlockName.Variables
                .OfType<VariableAsFbInstance>()
                .Select(item => item.Name);
        }

        void HandleFunctionBlockInstanceCalledEvent(FunctionBlockInstanceCalledEvent ev, ProgramCode program, Guid templateId)
        {
            SimulateFunctionBlockInstances(ev.InstanceIdentificators, program, templateId, ev.OwnerInstanceId);
        }

        void SimulateFunctionBlockInstances(IEnumerable<int> fbInstancesIdentificators, ProgramCode program, Guid templateId, int ownerInstanceId)
        {
            // The command is sent first. Returned time intervals are raised as domain events
            // before any variable is written.
            var result = CommandSimulateFunctionBlock();

            result.TimeIntervals.ForEach(item =>
            {
                DomainEvents.Raise(new TimeIntervalActivatedEvent(item));
            });

            foreach (var variable in result.Variables)
            {
                // Each returned variable names its instance by id; an id missing from the
                // generator's instances throws.
                if (!program.Generator.Instances.TryGetValue(variable.FunctionBlockId, out var fbInstanceById))
                {
                    throw new InvalidOperationException();
                }

                var variableInstanceByIndex = fbInstanceById.GetVariableByIndex(variable.VariableIndex);

                // An array value arrives flat and is split into chunks of the element type's size,
                // with each chunk converted separately. For example, a size of 2 turns 6 items
                // into 3 elements.
                if (variableInstanceByIndex.Template is VariableArrayTemplate arrayTemplate)
                {
                    variableInstanceByIndex.SetSimulationValue(
                        new VariableValueAsArray(
                            variable.Value.Chunk(Architecture.SizeOf(arrayTemplate.ValueType))
                                .Select(item => VariableValueConverter.Instance.ConvertTo(item, arrayTemplate.ValueType))));
                }
                else
                {
                    variableInstanceByIndex.SetSimulationValue(variable.Value);
                }
            }

            SimulateFunctionBlockResult CommandSimulateFunctionBlock()
            {
                // Collects the state of one instance to send; an unknown id throws
                // InvalidOperationException.
                IEnumerable<STContext.Messages.SimulationVariable> GetStateVariable(int fbInstanceId)
                {
                    if (!program.Generator.Instances.TryGetValue(fbInstanceId, out var fbInstanceById))
                    {
                        throw new InvalidOperationException();
                    }

                    return FromInstance(fbInstanceById);
                }

                // The command carries the state variables of every listed instance, the template
                // id, the owner id, and the current time in ms and date-time.
                SimulateFunctionBlockCommand command = new SimulateFunctionBlockCommand(
                    fbInstancesIdentificators.SelectMany(GetStateVariable),
                    templateId, ownerInstanceId, _timeSource.GetCurrentTimeInMs(), _dateTimeProvider.GetCurrentDateTime());
                return _stContextProcessor.Handle(command)
                    .ThrowIfCommandExecutedWithException()
                    .As<SimulateFunctionBlockResult>();
            }
        }

        /// <summary>
        /// Converts an instance to simulation variables keyed by the user block's unique id, or by
        /// the system block's source file id when no user block has that name. If neither exists,
        /// it throws.
        /// </summary>
        IEnumerable<STContext.Messages.SimulationVariable> FromInstance(FunctionalBlockInstance instance)
        {
            var functionBlockByName = _functionBlockRepo.LoadByName(instance.Template.Name);
            if (functionBlockByName != null)
            {
                return Translator.ToSimulationVariables(instance, functionBlockByName.UniqueId);
            }

            var standardFbInSourceById = _standardFunctionBlockRepo.LoadByName(instance.Template.Name)
                ?? throw new InvalidOperationException();

            return Translator.ToSimulationVariables(instance, standardFbInSourceById.SourceFileId);
        }
    }
}
