/*
 * Builds the parameter descriptors of a logic container from its variable descriptors and appends
 * them to the container's node catalog, property and descriptor sections. Inputs and outputs come
 * from compiler entries grouped by equality; each group gives one descriptor, numbered from 1,
 * with a minimum of 0 and a maximum of as many set bits as the group has entries. Network
 * variables and plain variables are built directly by the parameter descriptor service. Every
 * descriptor is collected in the shared repository first and copied into the container only at the
 * end. That copy throws unless each of the three container sections exists exactly once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalmenex.DeviceContainersVer2;
using Jalmenex.DeviceContainersVer2.ExtensionMethods;
using Jalmenex.DeviceContainersVer2.ValueObjects;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using ProgramRelayFBD.DomainLayer.VariableDescriptors;
using Jalmenex.ProgrammableRelay.WellKnownData;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2
{
    public sealed class BuildInputOutputNodesService
    {
        internal void BuildFromContainerDescription(
            ContainerDescriptor containerDescriptor,
            IEnumerable<BaseVariableInfo> variableDescriptors,
            BuildParameterDescriptorsService buildParameterDescriptorsService,
            ProgramCode program,
            ContainersVer2Compiler compiler,
            ParameterDescriptionRepository parameterNodesRepo)
        {
            // Materialised once because the list is filtered four times below, once for each
            // variable kind.
            List<BaseVariableInfo> descriptors = variableDescriptors.ToList();

            List<BaseInputVariableInfo> inputVariableDescriptors = descriptors.OfType<BaseInputVariableInfo>().ToList();
            // The compiler is only queried when there is at least one input; the same guard is
            // used for outputs below.
            if (inputVariableDescriptors.Count > 0)
            {
                BuildInputs(inputVariableDescriptors, program, compiler, parameterNodesRepo, buildParameterDescriptorsService);
            }

            List<BaseOutputVariableInfo> outputVariableDescriptors = descriptors.OfType<BaseOutputVariableInfo>().ToList();
            if (outputVariableDescriptors.Count > 0)
            {
                BuildOutputs(outputVariableDescriptors, program, compiler, parameterNodesRepo, buildParameterDescriptorsService);
            }

            // The query is deferred, so BuildByVariable runs inside the foreach. Each variable is
            // therefore built after the nodes of earlier variables are already in the repository
            // it receives.
            IEnumerable<ParameterDescriptor> networkVariableNodes = from item in descriptors.OfType<NetworkVariableInfo>()
                                                                    from nodesItem in buildParameterDescriptorsService.BuildByVariable(item, parameterNodesRepo)
                                                                    select nodesItem;
            foreach (ParameterDescriptor parameterItem in networkVariableNodes)
            {
                parameterNodesRepo.AddParameterNodes(parameterItem);
            }

            // Plain variables are handled last, after inputs, outputs and network variables have
            // added their nodes.
            IEnumerable<ParameterDescriptor> parameters = from item in descriptors.OfType<VariableInfo>()
                                                          from nodesItem in buildParameterDescriptorsService.BuildByVariable(item, parameterNodesRepo)
                                                          select nodesItem;
            foreach (ParameterDescriptor nodesItem in parameters)
            {
                parameterNodesRepo.AddParameterNodes(nodesItem);
            }

            (containerDescriptor.GetNodeCatalogs().SingleOrDefault() ?? throw new InvalidOperationException()).Children.AddRange(parameterNodesRepo.GetAllNodeCatalogs());
            (containerDescriptor.GetPropertiesSections().SingleOrDefault() ?? throw new InvalidOperationException()).Children.AddRange(parameterNodesRepo.GetAllPropertyNodes());
            (containerDescriptor.GetDescriptorsSections().SingleOrDefault() ?? throw new InvalidOperationException()).Children.AddRange(parameterNodesRepo.GetAllDescriptorNodes());
        }

        /// <summary>
        /// Adds one input descriptor per distinct parameter-to-variable entry. The number of equal
        /// entries in a group sets the descriptor's value range.
        /// </summary>
        private static void BuildInputs(
            IEnumerable<BaseInputVariableInfo> variableDescriptors,
            ProgramCode program,
            ContainersVer2Compiler compiler,
            ParameterDescriptionRepository parameterNodesRepository,
            BuildParameterDescriptorsService buildParameterNodesService)
        {
            // Ids restart at 1 in this method and in BuildOutputs, so input and output descriptors
            // are numbered independently.
            var firstParameterNodeId = 1;

            var generateParameterNameService = new GenerateLogicParameterNameService();
            // Grouping an entry by itself merges equal entries. For example, three equal entries
            // form one group of count 3.
            IEnumerable<IGrouping<ParameterToVariableEntry, ParameterToVariableEntry>> parameterByVariableImplementations = from item in compiler.GetInputVariableWithContainerParameterEntries(variableDescriptors, program)
                                                                                                                            group item by item into groupedItem
                                                                                                                            select groupedItem;

            foreach (IGrouping<ParameterToVariableEntry, ParameterToVariableEntry> item in parameterByVariableImplementations)
            {
                ParameterToVariableEntry variableImplementation = item.Key;
                // The parameter name comes from the entry's location, not from the variable.
                string parameterNameByLocation = generateParameterNameService.GetInputParameterName(variableImplementation.ParameterLocation);

                ParameterDescriptor nodeChildren = buildParameterNodesService.BuildInputByVariable(
                    variableImplementation.Variable,
                    firstParameterNodeId,
                    parameterNameByLocation,
                    parameterNodesRepository);
                // For a group of 3 entries the range is 0 to 7; for a single entry it is 0 to 1.
                nodeChildren.SetMinMaxValues(GetMinValue(), GetMaxValueByPinCount(item.Count()));

                parameterNodesRepository.AddParameterNodes(nodeChildren);
                // The id advances once per group, not once per entry.
                firstParameterNodeId++;
            }
        }

        /// <summary>
        /// The same steps as BuildInputs, but for output entries, using the output naming and build
        /// calls.
        /// </summary>
        private static void BuildOutputs(
            IEnumerable<BaseOutputVariableInfo> outputVariableDescriptors,
            ProgramCode program,
            ContainersVer2Compiler compiler,
            ParameterDescriptionRepository parameterNodesRepository,
            BuildParameterDescriptorsService buildParameterNodesService)
        {
            var firstParameterNodeId = 1;

            var generateParameterNameService = new GenerateLogicParameterNameService();
            IEnumerable<IGrouping<ParameterToVariableEntry, ParameterToVariableEntry>> parameterByVariableImplementations = from variableImplementation in compiler.GetOutputVariableWithContainerParameterEntries(outputVariableDescriptors, program)
                                                                                                                            group variableImplementation by variableImplementation into groupedItem
                                                                                                                            select groupedItem;
            foreach (IGrouping<ParameterToVariableEntry, ParameterToVariableEntry> item in parameterByVariableImplementations)
            {
                ParameterToVariableEntry variableImplementation = item.Key;
                string parameterNameByLocation = generateParameterNameService.GetOutputParameterName(variableImplementation.ParameterLocation);

                ParameterDescriptor nodeChildren = buildParameterNodesService.BuildOutputByVariable(variableImplementation.Variable, firstParameterNodeId, parameterNameByLocation, parameterNodesRepository);
                // The group size is the pin count here too, so two equal entries give a range of 0
                // to 3.
                nodeChildren.SetMinMaxValues(GetMinValue(), GetMaxValueByPinCount(item.Count()));

                parameterNodesRepository.AddParameterNodes(nodeChildren);
                firstParameterNodeId++;
            }
        }

        /// <summary>
        /// Returns a mask of pinCount low bits. Tracing pinCount 3: the value starts at 1, becomes
        /// 3 and then 7. Zero returns 0, and a negative count returns 1 because the loop never
        /// runs. Beyond 32 pins, the shift drops the top bit and OR restores bit 0, so the result
        /// stays 0xFFFFFFFF.
        /// </summary>
        private static uint GetMaxValueByPinCount(int pinCount)
        {
            if (pinCount == 0)
            {
                return 0;
            }

            uint resultValue = 1;

            for (int i = 1; i < pinCount; i++)
            {
                resultValue <<= 1;
                resultValue |= 1;
            }

            return resultValue;
        }

        /// <summary>
        /// The lower bound is 0 for every input and output descriptor.
        /// </summary>
        private static uint GetMinValue()
        {
            return 0;
        }

        /// <summary>
        /// Creates an item with the given tag, with its opening attributes set to the argument, or
        /// null when it is omitted.
        /// </summary>
        private static DescriptionItem CreateDescriptionItem(
            string tag,
            string openingAttribute = null)
        {
            DescriptionItem result = new DescriptionItem(tag)
            {
                OpeningAttributes = openingAttribute
            };

            return result;
        }

        
    }
}
