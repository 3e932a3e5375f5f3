/*
 * Fills a logic container descriptor with parameter nodes derived from a compiled program.
 * BuildFromContainerDescription first builds parameters for program inputs and outputs from the
 * compiler's parameter-to-variable entries. It then generates the strings section and dispatches
 * additional variables, grouped by runtime type name, to per-kind builders. Each builder delegates
 * node creation to the passed IBuildLogicParameterDescriptorsService. Finally it generates node
 * catalogs and distributes them by tag into the descriptor's node catalog, properties and
 * descriptors sections, appending property and descriptor nodes from the parameter node
 * repository. The string index repository is passed to strings section generation before the
 * network variable builders read string ids from it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalmenex.DeviceContainersVer2;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using ProgramRelayFBD.DomainLayer.ContainersVer2.References;
using ProgramRelayFBD.Helper;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2;

/// <summary>
/// Service for building input output nodes.
/// </summary>
public sealed class BuildInputOutputNodesService
{
    /// <summary>
    /// Shared by the strings section generation and by both network variable builders, which look
    /// up a string id by the linked variable's unique id.
    /// </summary>
    private readonly IStringIndexRepository _stringIndexRepository;

    /// <summary>
    /// Initializes a new instance of the <see cref="BuildInputOutputNodesService"/> class.
    /// </summary>
    /// <param name="stringIndexRepository">String index repository.</param>
    public BuildInputOutputNodesService(IStringIndexRepository stringIndexRepository)
    {
        _stringIndexRepository = stringIndexRepository;
    }

    /// <summary>
    /// Builds container description.
    /// Build inputs,
    /// build outputs,
    /// build additional variables.
    /// <para>Adds parameters to container description.</para>
    /// </summary>
    /// <param name="logicContainerDescriptor">Container descriptor based on container template.</param>
    /// <param name="compilingVariableRepo">Compiling variable repository.</param>
    /// <param name="buildParameterDescriptorsService">Service for building parameter descriptors.</param>
    /// <param name="program">Program for compiling.</param>
    /// <param name="compiler">Containers v2 compiler.</param>
    /// <param name="parameterNodesRepo">Parameter node repository.</param>
    /// <param name="mappingParameterRepo">Mapping parameter repository.</param>
    /// <param name="generateNodeCatalogs">Service for generating node catalogs.</param>
    /// <exception cref="InvalidOperationException">Invalid logic container descriptor.</exception>
    internal void BuildFromContainerDescription(
        ContainerDescriptor logicContainerDescriptor,
        IVariableInfoRepository compilingVariableRepo,
        IBuildLogicParameterDescriptorsService buildParameterDescriptorsService,
        ProgramCode program,
        ContainersVer2Compiler compiler,
        IParameterDescriptorRepository parameterNodesRepo,
        IMappingParameterRepository mappingParameterRepo,
        IGenerateNodeCatalogsService generateNodeCatalogs)
    {
        // Inputs and outputs keep separate logic numbering, each starting at 1, so an input and an
        // output can carry the same logic number.
        BuildInputs(program, compiler, buildParameterDescriptorsService);

        BuildOutputs(program, compiler, buildParameterDescriptorsService);

        // Grouping uses the exact runtime type name, and ToList evaluates the repository query
        // once. A group whose name matches none of the four switch cases is skipped, because the
        // switch has no default branch.
        IEnumerable<IGrouping<string, BaseAdditionalVariable>> allGroupedAdditionalVariableNode = compilingVariableRepo
            .GetAdditionalVariables()
            .GroupBy(item => item.GetType().Name)
            .ToList();

        // Runs before the additional variables loop and receives the same string index repository
        // that the network builders read through LoadByVariableInfoUniqueId.
        var generateStringsSectionService = new GenerateStringsSectionService();
        generateStringsSectionService.Generate(logicContainerDescriptor, mappingParameterRepo, _stringIndexRepository);

        foreach (IGrouping<string, BaseAdditionalVariable> additionalVariableNode in allGroupedAdditionalVariableNode)
        {
            switch (additionalVariableNode.Key)
            {
                // Network inputs get both repositories: the mapping repository decides which
                // factory overload is used, and the variable repository supplies the container
                // references.
                case nameof(AdditionalNetworkInputVariable):
                    BuildAdditionalNetworkInputVariables(
                        additionalVariableNode.Cast<AdditionalNetworkInputVariable>(),
                        buildParameterDescriptorsService,
                        program,
                        mappingParameterRepo,
                        compilingVariableRepo);
                    break;
                case nameof(AdditionalNetworkOutputVariable):
                    BuildAdditionalNetworkOutputVariables(
                        additionalVariableNode.Cast<AdditionalNetworkOutputVariable>(),
                        buildParameterDescriptorsService,
                        program,
                        mappingParameterRepo);
                    break;
                case nameof(AdditionalInputVariable):
                    BuildAdditionalInputVariables(
                        additionalVariableNode.Cast<AdditionalInputVariable>(),
                        buildParameterDescriptorsService,
                        program,
                        compilingVariableRepo);
                    break;
                case nameof(AdditionalOutputVariable):
                    BuildAdditionalOutputVariables(
                        additionalVariableNode.Cast<AdditionalOutputVariable>(),
                        buildParameterDescriptorsService,
                        program);
                    break;
            }
        }

        // Single throws InvalidOperationException when the descriptor has no node catalog section
        // or has more than one.
        Jalmenex.DeviceContainersVer2.DescriptionItem nodeCatalogNode =
            logicContainerDescriptor.GetNodeCatalogs().Single();

        // Materialized once because the result is filtered three times below by tag.
        IList<Jalmenex.DeviceContainersVer2.DescriptionItem> parameterNodeCatalogs = generateNodeCatalogs
            .Generate(parameterNodesRepo, program)
            .ToList();

        // Only NODE_KAT and NODE items go to the node catalog. PROPERTY and DESCRIPTOR items are
        // placed below, and items with any other tag are not added anywhere.
        nodeCatalogNode.Children.AddRange(
            parameterNodeCatalogs.Where(item => item.Tag is "NODE_KAT" or "NODE"));

        // SingleOrDefault yields null when there is no properties section, which is turned into an
        // exception; it throws on its own when there is more than one.
        DescriptionItem propertyNode = logicContainerDescriptor.GetPropertiesSections().SingleOrDefault()
                                       ?? throw new InvalidOperationException();
        // Generated PROPERTY items come first, followed by the repository's property nodes with
        // repeats by opening attributes removed.
        propertyNode.Children.AddRange(parameterNodeCatalogs
            .Where(item => item.Tag == "PROPERTY")
            .Concat(GetWithoutRepeatedProperties(parameterNodesRepo.LoadAll().Select(item => item.PropertyNode))));

        DescriptionItem descriptorNode = logicContainerDescriptor.GetDescriptorsSections().SingleOrDefault()
                                         ?? throw new InvalidOperationException();
        // Unlike properties, descriptor nodes from the repository are appended without removing
        // repeats, and LoadAll is queried a second time here.
        descriptorNode.Children.AddRange(parameterNodeCatalogs
            .Where(item => item.Tag == "DESCRIPTOR")
            .Concat(parameterNodesRepo.LoadAll().Select(item => item.DescriptorNode)));
    }

    /// <summary>
    /// Keeps the first property node for each distinct OpeningAttributes value, in repository
    /// order. For example, three nodes whose opening attributes are A, B and A yield the first A
    /// and B. Equality of OpeningAttributes decides what counts as a repeat.
    /// </summary>
    private static IEnumerable<DescriptionItem> GetWithoutRepeatedProperties(
        IEnumerable<DescriptionItem> propertyNodes)
    {
        //ui requirements
        return propertyNodes
            .GroupBy(item => item.OpeningAttributes)
            .Select(item => item.First());
    }

    private void BuildAdditionalNetworkInputVariables(
        IEnumerable<AdditionalNetworkInputVariable> additionalVariables,
        IBuildLogicParameterDescriptorsService buildParameterDescriptorsService,
        ProgramCode program,
        IMappingParameterRepository mappingParameterRepository,
        IVariableInfoRepository compilingVariableRepo)
    {
        foreach (AdditionalNetworkInputVariable additionalVariable in additionalVariables)
        {
            // Throws when the linked variable is not in the compiling variable repository, because
            // its container references are needed below.
            BaseVariableInfo variableInfo = compilingVariableRepo.GetByUniqueId(additionalVariable.LinkedVariableUId)
                                            ?? throw new InvalidOperationException();
            MappingParameter? mappingParameter =
                mappingParameterRepository.LoadByVariableUniqueId(additionalVariable.LinkedVariableUId);
            NodeThatDescribeVariable nodeThatDescribeVariable;
            // Without a mapping parameter, no string id is looked up and the node is built from
            // the variable and program alone.
            if (mappingParameter == null)
            {
                nodeThatDescribeVariable =
                    NodeThatDescribeVariable.FromAdditionalNetworkInputVariable(additionalVariable, program);
            }
            else
            {
                // Can be null when no string index exists for the variable; the nullable value is
                // passed on as is.
                int? stringId = _stringIndexRepository.LoadByVariableInfoUniqueId(additionalVariable.LinkedVariableUId);
                nodeThatDescribeVariable =
                    NodeThatDescribeVariable.FromAdditionalNetworkInputVariable(
                        additionalVariable,
                        mappingParameter,
                        program,
                        stringId);
            }

            buildParameterDescriptorsService.BuildByNetworkInputVariableNode(
                nodeThatDescribeVariable,
                variableInfo.GetReferences().OfType<VariableReferenceFromContainer>(),
                additionalVariable.LinkedVariableUId);
        }
    }

    private void BuildAdditionalNetworkOutputVariables(
        IEnumerable<AdditionalNetworkOutputVariable> additionalVariables,
        IBuildLogicParameterDescriptorsService buildParameterDescriptorsService,
        ProgramCode program,
        IMappingParameterRepository mappingParameterRepository)
    {
        foreach (AdditionalNetworkOutputVariable additionalVariable in additionalVariables)
        {
            MappingParameter? mappingParameter =
                mappingParameterRepository.LoadByVariableUniqueId(additionalVariable.LinkedVariableUId);
            // Unlike network inputs, outputs always look up the string id and pass both the
            // mapping parameter and the string id to one factory, either of which may be null.
            int? stringId = _stringIndexRepository.LoadByVariableInfoUniqueId(additionalVariable.LinkedVariableUId);
            NodeThatDescribeVariable nodeThatDescribeVariable =
                NodeThatDescribeVariable.FromAdditionalNetworkOutputVariable(
                    additionalVariable,
                    program,
                    mappingParameter,
                    stringId);

            buildParameterDescriptorsService.BuildByNetworkOutputVariableNode(
                nodeThatDescribeVariable,
                additionalVariable.LinkedVariableUId);
        }
    }

    private static void BuildAdditionalInputVariables(
        IEnumerable<AdditionalInputVariable> additionalVariables,
        IBuildLogicParameterDescriptorsService buildParameterDescriptorsService,
        ProgramCode program,
        IVariableInfoRepository variableInfoRepository)
    {
        foreach (AdditionalInputVariable additionalVariable in additionalVariables)
        {
            BaseVariableInfo variableInfo = variableInfoRepository.GetByUniqueId(additionalVariable.LinkedVariableUId)
                                            ?? throw new InvalidOperationException();
            NodeThatDescribeVariable nodeThatDescribeVariable =
                NodeThatDescribeVariable.FromAdditionalInputVariable(additionalVariable, program);
            // Only StandardVariableInfo and RemoteNetworkVariableInfo are handled. Any other
            // variable info type produces no parameter node, though it still must exist in the
            // repository to avoid the exception above.
            switch (variableInfo)
            {
                case StandardVariableInfo _:
                    buildParameterDescriptorsService.BuildByInputVariableNode(
                        nodeThatDescribeVariable,
                        variableInfo.GetReferences().OfType<VariableReferenceFromContainer>(),
                        additionalVariable.LinkedVariableUId);
                    break;
                case RemoteNetworkVariableInfo _:
                    buildParameterDescriptorsService.BuildByRemoteNetworkInputVariableNode(
                        nodeThatDescribeVariable,
                        variableInfo.GetReferences().OfType<VariableReferenceFromContainer>(),
                        additionalVariable.LinkedVariableUId);
                    break;
            }
        }
    }

    private static void BuildAdditionalOutputVariables(
        IEnumerable<AdditionalOutputVariable> additionalVariables,
        IBuildLogicParameterDescriptorsService buildParameterDescriptorsService,
        ProgramCode program)
    {
        foreach (AdditionalOutputVariable additionalVariable in additionalVariables)
        {
            NodeThatDescribeVariable nodeThatDescribeVariable =
                NodeThatDescribeVariable.FromAdditionalOutputVariable(additionalVariable, program);
            buildParameterDescriptorsService.BuildByOutputVariable(
                nodeThatDescribeVariable,
                additionalVariable.LinkedVariableUId);
        }
    }

    private static void BuildInputs(
        ProgramCode program,
        ContainersVer2Compiler compiler,
        IBuildLogicParameterDescriptorsService buildParameterNodesService)
    {
        int logicNumber = 1;
        var generateLogicParameterName = new GenerateLogicParameterNameService();

        // Grouping each entry by itself collects equal entries, according to
        // ParameterToVariableEntry's equality. The size of a group is then used as the pin count
        // for that container parameter.
        IEnumerable<IGrouping<ParameterToVariableEntry, ParameterToVariableEntry>> entriesByContainerParameters =
            compiler
                .GetInputVariableWithContainerParameterEntries(program)
                .GroupBy(item => item);

        foreach (IGrouping<ParameterToVariableEntry, ParameterToVariableEntry> group in entriesByContainerParameters)
        {
            ParameterToVariableEntry variableToParameter = group.Key;
            string parameterName =
                generateLogicParameterName.GetInputParameterName(variableToParameter.ParameterLocation);

            buildParameterNodesService.BuildByInputVariable(
                variableToParameter.Variable,
                logicNumber,
                parameterName,
                GetMinValue(),
                GetMaxValueByPinCount(group.Count()));
            // One logic number per distinct entry group, so three groups get 1, 2 and 3 in
            // enumeration order.
            logicNumber++;
        }
    }

    private static void BuildOutputs(
        ProgramCode program,
        ContainersVer2Compiler compiler,
        IBuildLogicParameterDescriptorsService buildParameterNodesService)
    {
        int logicNumber = 1;
        var generateLogicParameterName = new GenerateLogicParameterNameService();

        // Same grouping as for inputs: equal output entries collapse into one parameter whose pin
        // count is the group size.
        IEnumerable<IGrouping<ParameterToVariableEntry, ParameterToVariableEntry>> entriesByContainerParameters =
            compiler
                .GetOutputVariableWithContainerParameterEntries(program)
                .GroupBy(item => item);

        foreach (IGrouping<ParameterToVariableEntry, ParameterToVariableEntry> group in entriesByContainerParameters)
        {
            ParameterToVariableEntry variableToParameter = group.Key;
            string parameterName =
                generateLogicParameterName.GetOutputParameterName(variableToParameter.ParameterLocation);

            buildParameterNodesService.BuildByOutputVariable(
                variableToParameter.Variable,
                logicNumber,
                parameterName,
                GetMinValue(),
                GetMaxValueByPinCount(group.Count()));
            logicNumber++;
        }
    }

    /// <summary>
    /// Returns a mask with the lowest pinCount bits set, used as the parameter's maximum value.
    /// With a pin count of 3, result goes from 1 to 0b11 and then to 0b111, giving 7. A count of 0
    /// gives 0. Above 32, the shift drops the top bit and the OR refills the lowest one, so the
    /// result stays at uint.MaxValue.
    /// </summary>
    private static uint GetMaxValueByPinCount(int pinCount)
    {
        if (pinCount == 0)
        {
            return 0;
        }

        uint result = 1;
        // The loop starts at 1 because result already holds the first set bit; each iteration
        // shifts the mask left and sets the new lowest bit.
        for (int i = 1; i < pinCount; i++)
        {
            result <<= 1;
            result |= 1;
        }

        return result;
    }

    private static uint GetMinValue()
    {
        // Every input and output parameter built here gets zero as its lower bound.
        return 0;
    }
}
