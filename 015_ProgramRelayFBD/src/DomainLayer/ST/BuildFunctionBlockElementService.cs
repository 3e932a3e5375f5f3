/*
 * Emits the relay program code that calls a user function block from an ST element. Build
 * validates the element against the library and the compiled networks, and reuses or creates the
 * block instance kept per element. It then loads the inputs from the stack and walks the
 * block-instance variables to bind each one to its own instance. Finally it emits the call and
 * loads the outputs into temporary variables. The GenerateFbVariableInitializationService instance
 * is shared with the output loader, and nested templates are resolved by name, first in the user
 * library and then in the system library.
 */
using DomainTemplates;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.LowLevelStructures;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.DomainLayer.ST.Events;
using ProgramRelayFBD.DomainLayer.Simulation;
using ProgramRelayFBD.Properties;
using Simulator;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ProgramRelayFBD.DomainLayer.ST
{
    public class BuildFunctionBlockElementService : IBuildFunctionBlockElementService
    {
        private readonly IFunctionBlockRepository _functionBlockRepo;
        private readonly ISystemFunctionBlockRepository _systemFunctionBlockRepo;
        private readonly ImitateStackUsageService _imitateStackUsage;
        private readonly GenerateFbVariableInitializationService _generateFbVariableInitialization;
        private readonly LoadFbOutputsToTemporalVariablesService _loadFbOutputsToTempVariablesService;

        internal BuildFunctionBlockElementService(
            IFunctionBlockRepository functionBlockRepo,
            ISystemFunctionBlockRepository systemFunctionBlockRepo)
        {
            _functionBlockRepo = functionBlockRepo
                ?? throw new ArgumentNullException(nameof(functionBlockRepo));
            // No null check here: a null system repository means nested blocks are looked up only
            // in the user library, because GetFunctionBlockData reads it through ?..
            _systemFunctionBlockRepo = systemFunctionBlockRepo;

            _imitateStackUsage = new ImitateStackUsageService();
            _generateFbVariableInitialization = new GenerateFbVariableInitializationService();
            _loadFbOutputsToTempVariablesService = new LoadFbOutputsToTemporalVariablesService(
                _generateFbVariableInitialization);
        }

        public void Build(
            StFunctionBlockElement element,
            ProgramCode program,
            ICompiledProgramNetworkRepository compiledProgramNetworkRepo)
        {
            // The checks run in this order: device support, then a compiled network for the block
            // (its absence is reported as a block with errors), then presence in the library, then
            // an unchanged API.
            if (!StSupportedSpecification.Instance.IsSatisfied(program.Generator.DeviceDescription))
                throw new NotSupportedException();

            if (!compiledProgramNetworkRepo.Contains(element.FunctionBlockUId))
                throw new CompilerException(Properties.Resources.ST_FunctionBlockWithError, element);

            var functionBlock = _functionBlockRepo.LoadByUniqueId(element.FunctionBlockUId) ??
                                throw new ComponentWasRemovedFromLibraryException(
                                    Properties.Resources.DetectedElementThatIsNotInLibrary,
                                    element);

            // When the API modification id differs from the one the element stored, the element is
            // flagged obsolete before the throw, so the flag stays set after the failed build.
            if (functionBlock.ApiModificationId != element.LastModificationId)
            {
                element.MarkAsObsolete();
                throw new CompilerException(Resources.ST_FunctionBlockWasModifed, element);
            }

            // There is one instance per element: a later build of the same element reuses the
            // instance registered here instead of creating another.
            if (!program.ListBlockInstance.TryGetValue(element, out var fbInstance))
            {
                fbInstance = program.Generator.CreateInstance(functionBlock.CreateTemplate());
                program.ListBlockInstance.Add(element, fbInstance);
            }

            _generateFbVariableInitialization.InitializeFromStackByInputs(functionBlock.Inputs, fbInstance, program);
            // CollectFunctionBlockInstances is a lazy iterator whose loop emits code and may
            // create instances. ToArray forces all of that to run here, before the call is
            // emitted, and the array is kept for the event raised afterwards.
            FunctionalBlockInstance[] allFbInstances = CollectFunctionBlockInstances(
                functionBlock.Variables.OfType<VariableAsFbInstance>(),
                fbInstance).ToArray();

            InvokeFunctionBlock(compiledProgramNetworkRepo.LoadByCalledProgramElement(functionBlock.UniqueId));
            _loadFbOutputsToTempVariablesService.Load(element, program, fbInstance, functionBlock.Outputs);

            // Yields the owner first, then nested instances depth-first. For block variables A and
            // B, where A's template has block variable C, the order is owner, A, C, B.
            IEnumerable<FunctionalBlockInstance> CollectFunctionBlockInstances(
                IEnumerable<VariableAsFbInstance> variableAsFbInstances,
                FunctionalBlockInstance ownerFbInstance)
            {
                yield return ownerFbInstance;

                foreach (VariableAsFbInstance vfbInst in variableAsFbInstances)
                {
                    int idVariableFb = ownerFbInstance.GetVariableIndexByName(vfbInst.Name);
                    // The owner's variable holds an instance id. If the generator already has that
                    // id, that instance is reused; otherwise a new one is created from the
                    // template.
                    int idInstFb = Convert.ToInt32(ownerFbInstance.GetVariableByIndex(idVariableFb).ValueSimulator);

                    var (subFbTemplate, subFbInputs) = GetFunctionBlockData(vfbInst.TemplateName, element);

                    if (!program.Generator.Instances.TryGetValue(idInstFb, out FunctionalBlockInstance subFbInstance))
                        subFbInstance = program.Generator.CreateInstance(subFbTemplate);

                    // Pushes the chosen instance id and then initializes the owner's variable from
                    // the stack, so the variable refers to the instance actually used.
                    _generateFbVariableInitialization.SaveInstanceIdToStack(subFbInstance.InstanceId, program);
                    _generateFbVariableInitialization.InitializeFromStack(idVariableFb, ownerFbInstance, program);

                    foreach (FunctionalBlockInstance funcIt in CollectFunctionBlockInstances(subFbInputs, subFbInstance))
                        yield return funcIt;
                }
            }

            void InvokeFunctionBlock(CompiledProgramNetwork compiledNetwork)
            {
                if (compiledNetwork == null)
                    throw new ArgumentNullException(nameof(compiledNetwork));

                program.AddFunctionalBlockToCode(fbInstance);

                // Convert.ToUInt16 throws OverflowException when ProgramNetIndex is negative or
                // above 65535.
                var fbNetLabel = new FbLabelData(
                    Convert.ToUInt16(compiledNetwork.ProgramNetIndex), 0);

                program.AddDataToCode(BitConverter.GetBytes(fbNetLabel.Value));

                Methods.Blocks[FB.LD_DDI].Invoke(program);
                // Between the two blocks, program.Stack is brought to the UsedStackDepth recorded
                // for the compiled network.
                _imitateStackUsage.ImitateToDepth(compiledNetwork.UsedStackDepth, program.Stack);
                Methods.Blocks[FB.FB_DDD].Invoke(program);

                // The event factory reads the materialized array, so the iterator and its emitted
                // code are not run a second time.
                DomainEvents.RaiseWithDeferredCreation(
                    () => new FunctionBlockInstanceCalledEvent(
                        allFbInstances.Select(item => item.InstanceId),
                        fbInstance.InstanceId));
            }
        }

        /// <summary>
        /// The user library is searched first, so a user block shadows a system block with the same
        /// name. The second tuple item lists the template's own block-instance variables for the
        /// recursive walk.
        /// </summary>
        private (FunctionalBlockTemplate, IEnumerable<VariableAsFbInstance>) GetFunctionBlockData(
            string functionBlockName,
            StFunctionBlockElement element)
        {
            FunctionBlock functionBlock = _functionBlockRepo.LoadByName(functionBlockName);

            if (functionBlock is not null)
                return (functionBlock.CreateTemplate(), functionBlock.Variables.OfType<VariableAsFbInstance>());

            StandardFunctionBlock standardFunctionBlock = _systemFunctionBlockRepo?.LoadByName(functionBlockName);

            if (standardFunctionBlock is not null)
                return (standardFunctionBlock.CreateFunctionalBlockTemplate(),
                    standardFunctionBlock.Variables.OfType<VariableAsFbInstance>());

            throw new CompilerException(string.Format(
                    Properties.Resources.SystemFunctionBlockNotFound,
                    functionBlockName),
                new[] { element });
        }
    }
}
