/*
 * Simulates an ST function-block element by sending the variable values of its instance, and of
 * the instances nested in it, to the ST context command processor, then writing the returned
 * values back into those instances. Initialize builds the element while a handler for
 * FunctionBlockInstanceCalledEvent is registered, so instance-call events received during the
 * build are simulated straight away. RunStep loads the inputs from the stack, collects the owner
 * instance and its nested instances breadth-first, simulates them in one command, and loads the
 * outputs into temporary variables. Both paths end in SimulateFunctionBlockInstances, which turns
 * a ContractException into a CompilerException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommandProcessor;
using DomainTemplates;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.ST.Simulation;
using ProgramRelayFBD.DomainLayer.ST;
using ProgramRelayFBD.DomainLayer.ST.Events;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using STContext.Messages;
using STContext.Messages.Commands;
using STContext.Messages.CommandResults;

namespace ProgramRelayFBD.ApplicationLayer.ST
{
    internal class SimulateFunctionBlockElementService
    {
        private readonly ICommandProcessor _stContextProcessor;
        private readonly GenerateFbVariableInitializationService _generateFbVariableInitialization;
        private readonly LoadFbOutputsToTemporalVariablesService _loadFbOutputsToTempVariablesService;
        private readonly IFunctionBlockRepository _functionBlockRepo;

        public SimulateFunctionBlockElementService(ICommandProcessor stContextProcessor, IFunctionBlockRepository functionBlockRepo)
        {
            _stContextProcessor = stContextProcessor ?? throw new ArgumentNullException(nameof(stContextProcessor));
            _generateFbVariableInitialization = new ();
            // The output loader is built over the same initialization service that RunStep uses
            // for the inputs, so both share one instance.
            _loadFbOutputsToTempVariablesService = new LoadFbOutputsToTemporalVariablesService(_generateFbVariableInitialization);
            _functionBlockRepo = functionBlockRepo;
        }

        public void Initialize(
            StFunctionBlockElement element,
            ProgramCode program,
            ICompiledProgramNetworkRepository compiledFunctionRepo,
            IBuildFunctionBlockElementService buildFunctionBlockElement)
        {
            // The handler is registered only around Build, because the using block disposes the
            // registration afterwards. It captures program and the element's FunctionBlockUId, so
            // every event it handles is simulated against this element's template.
            using (DomainEvents.RegisterHandler<FunctionBlockInstanceCalledEvent>(
                ev => HandleFunctionBlockInstanceCalledEvent(ev, program, element.FunctionBlockUId)))
            {
                buildFunctionBlockElement.Build(element, program, compiledFunctionRepo);
            }
        }

        public void RunStep(StFunctionBlockElement element, ProgramCode program)
        {
            // The owner instance is the one the program assigned to this element, and it is the
            // root of the nested-instance walk below.
            var ownerInstance = program.ListBlockInstance[element];

            void SendVariablesToContextSt()
            {
                // Despite its name, this is a list filled in breadth-first order. For example, if
                // owner 5 holds FB variables whose values are 7 and 9, and instance 7 holds 11,
                // the list becomes [5, 7, 9, 11].
                var stackFunctionBlockIdentificatorsToSimulate = new List<int>();
                var queueFunctionBlockIdentificatorsToSimulate = new Queue<int>();
                queueFunctionBlockIdentificatorsToSimulate.Enqueue(ownerInstance.InstanceId);
                while (queueFunctionBlockIdentificatorsToSimulate.Count > 0)
                {
                    var fbId = queueFunctionBlockIdentificatorsToSimulate.Dequeue();
                    stackFunctionBlockIdentificatorsToSimulate.Add(fbId);
                    var instance = program.Generator.Instances[fbId];
                    // Only variables declared as function-block instances in the template, which
                    // is loaded by name, lead to nested instances.
                    var variableNames = _functionBlockRepo.LoadByName(instance.Template.Name).Variables
                        .OfType<VariableAsFbInstance>()
                        .Select(variable => variable.Name);
                    foreach (var variableName in variableNames)
                    {
                        // The matching variable's ValueSimulator holds the nested instance's id,
                        // which is converted to uint and then to int. Single throws if no
                        // variable, or more than one, matches the name ignoring case.
                        var fbInternalId = (int)(uint)instance.GetVariables().Where(variable => string.Equals(
                                variable.Template.Name,
                                variableName,
                                StringComparison.InvariantCultureIgnoreCase))
                            .Select(variable => variable.ValueSimulator)
                            .Single();
                        queueFunctionBlockIdentificatorsToSimulate.Enqueue(fbInternalId);
                    }

                }

                // All collected ids go out in one command, together with the owner's id and the
                // element's template id.
                SimulateFunctionBlockInstances(stackFunctionBlockIdentificatorsToSimulate, program, element.FunctionBlockUId, ownerInstance.InstanceId);
            }

            var fbTemplate = _functionBlockRepo.LoadByUniqueId(element.FunctionBlockUId);
            // The inputs must be written into the owner instance before simulation, and the
            // outputs can only be read after it.
            _generateFbVariableInitialization.InitilizeFromStackByInputs(fbTemplate.Inputs, ownerInstance, program);
            SendVariablesToContextSt();
            _loadFbOutputsToTempVariablesService.Load(element, program, ownerInstance, fbTemplate.Outputs);
        }

        private void HandleFunctionBlockInstanceCalledEvent(
            FunctionBlockInstanceCalledEvent ev,
            ProgramCode program,
            Guid templateId)
        {
            SimulateFunctionBlockInstances(
                ev.InstanceIdentificators,
                program,
                templateId,
                ev.OwnerInstanceId);
        }

        private void SimulateFunctionBlockInstances(
            IEnumerable<int> fbInstancesIdentificators,
            ProgramCode program,
            Guid templateId,
            int ownerInstanceId)
        {
            SimulateFunctionBlockResult commandResult;
            try
            {
                // Each instance id becomes simulation variables through Translator, using its
                // template loaded by name. An unknown id or a missing template throws
                // InvalidOperationException.
                var command = new SimulateFunctionBlockCommand(fbInstancesIdentificators.SelectMany(item =>
                    {
                        if (!program.Generator.Instances.TryGetValue(
                            item, out FunctionalBlockInstance instance))
                        {
                            throw new InvalidOperationException();
                        }

                        return Translator.ToSimulationVariables(instance, _functionBlockRepo.LoadByName(instance.Template.Name)
                                                              ?? throw new InvalidOperationException());
                    }),
                    templateId,
                    ownerInstanceId);
                // A command that ran with an exception throws here, so commandResult is always set
                // after the try.
                commandResult = _stContextProcessor.Handle(command).ThrowIfCommandExecutedWithException()
                    .As<SimulateFunctionBlockResult>();
            }
            catch(ContractException contractException)
            {
                // Only the base exception's message is kept in the CompilerException.
                throw new CompilerException(contractException.GetBaseException().Message);
            }

            // Each returned variable is located by its function-block id and its variable index,
            // and an unknown id throws.
            foreach (var simulationVariable in commandResult.Variables)
            {
                if (!program.Generator.Instances.TryGetValue(
                    simulationVariable.FunctionBlockId, out FunctionalBlockInstance instance))
                {
                    throw new InvalidOperationException();
                }

                var variable = instance.GetVariableByIndex(simulationVariable.VariableIndex);
                var template = variable.Template;
                // Array values come back as flat bytes split into chunks of the element type's
                // size. For example, 12 bytes of a 4-byte type give three elements, each converted
                // separately.
                if (template is VariableArrayTemplate arrayTemplate)
                {
                    variable.SetSimulationValue(
                        new VariableValueAsArray(
                        simulationVariable.Value.Chunk(
                            Architecture.SizeOf(arrayTemplate.ValueType))
                        .Select(item => VariableValueConverter.Instance.ConvertTo(item, arrayTemplate.ValueType))));
                }
                else
                {
                    // Scalar values are stored as returned, without conversion.
                    variable.SetSimulationValue(simulationVariable.Value);
                }
            }
        }
    }
}
