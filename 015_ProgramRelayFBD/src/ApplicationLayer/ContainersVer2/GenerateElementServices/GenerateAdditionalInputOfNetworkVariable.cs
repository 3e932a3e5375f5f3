/*
 * Builds extra program elements for a network variable that passes a combined filter. It registers
 * an additional input variable in the shared repository and adds elements to the compiled program
 * through DataCompiler. Generate is an iterator, so the Store and AddElement side effects happen
 * only while the caller enumerates the result; stopping enumeration early leaves later elements
 * unadded.
 */
using Jalmenex.Compiling;
using Jalmenex.General;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using ProgramRelayFBD.DomainLayer.ContainersVer2.References;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Specifications;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.DomainLayer.VariableDescriptors;
using ProgramRelayFBD.DomainLayer.VariableDescriptors.Specifications;
using ProgramRelayFBD.DomainLayer.VariableDescriptors.VariableReferences.Specifications;
using DomainTemplates.Specifications;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.GenerateElementServices;

internal sealed class GenerateAdditionalInputOfNetworkVariable : IGenerateAdditionalLogicElementsService
{
    private readonly IAdditionalVariableRepository _inputVariableRepository;
    private readonly IDetermineAdditionalVariableTypeService _determineAdditionalVariableType;
    /// <summary>
    /// All three parts must hold. The variable has some reference; it is a NetworkVariableInfo with
    /// either an external reference or a compiled state; and the mapping-parameter check passes.
    /// </summary>
    private readonly DomainTemplates.ISpecification<BaseVariableInfo> _variableSpecification;

    public GenerateAdditionalInputOfNetworkVariable(
        IAdditionalVariableRepository inputVariableRepository,
        IDetermineAdditionalVariableTypeService determineAdditionalVariableType,
        ICompilingVariableInfoRepository compilingVariableRepo,
        IMappingParameterRepository mappingParameterRepository)
    {
        _inputVariableRepository = inputVariableRepository;
        _determineAdditionalVariableType = determineAdditionalVariableType;
        _variableSpecification = new AndSpecification<BaseVariableInfo>(new DomainTemplates.ISpecification<BaseVariableInfo>[]
        {
            VariableWithAnyReferenceSpecification.Instance,
            new AndSpecification<BaseVariableInfo>(new DomainTemplates.ISpecification<BaseVariableInfo>[]
            {
                new VariableOfTypeSpecification<NetworkVariableInfo>(),
                new OrSpecification<BaseVariableInfo>(new DomainTemplates.ISpecification<BaseVariableInfo>[]
                {
                    new VariableWithAnyExternalReferences(),
                    new VariableIsCompiledSpecification(compilingVariableRepo)
                })
            }),
            new AdditionalInputOfNetworkVariableSpecification(mappingParameterRepository)
        });
    }

    public IEnumerable<IBuildingElement> Generate(BaseVariableInfo variableInfo, DataCompiler data)
    {
        // A variable of another type, or one that fails the filter, gives an empty sequence, so
        // nothing is stored or added.
        if (variableInfo is not NetworkVariableInfo networkVariable || !_variableSpecification.IsSatisfied(networkVariable))
        {
            yield break;
        }

        var referenceList = networkVariable.GetReferences().ToList();
        var references = referenceList.Where(item => item.IsExternal()).ToList();
        // At most one external reference may come from a container, and it decides the input's
        // type. For example, zero such references fall back to DetermineVariableTypeService, one
        // uses the injected type service, and two throw ReferencesCountMoreOneException.
        var referencesFromContainer = references.OfType<VariableReferenceFromContainer>().ToList();
        if (referencesFromContainer.Count > 1)
        {
            throw new DomainLayer.ContainersVer2.Exceptions.ReferencesCountMoreOneException();
        }

        var type = referencesFromContainer.Count > 0 ? _determineAdditionalVariableType.GetByReferenceFromContainer(referencesFromContainer[0]) : new DetermineVariableTypeService().DetermineByNetworkVariable(networkVariable);

        var networkInput = new AdditionalNetworkInputVariable(networkVariable, type);
        _inputVariableRepository.Store(networkInput);

        // A copy element at program start is needed only when an internal reference writes the
        // variable. Both the network variable and its new input must already be known to data;
        // otherwise an InvalidOperationException is thrown after the input has been stored.
        if (referenceList.Where(item => item.IsInternal()).ToList().Any(item => item.ReferenceAction == ReferenceAction.Write))
        {
            if (data.GetVariableByVariableDescriptor(networkVariable) == null || data.GetVariableByVariableDescriptor(networkInput) == null)
            {
                throw new InvalidOperationException();
            }

            var elementThatCopyToVariable = ElementThatCopyToVariable.AsNotSimulated(networkInput, networkVariable);
            data.AddElementToProgramBegin(elementThatCopyToVariable);
            yield return elementThatCopyToVariable;
        }

        // Every variable that passes the filter gets this element, placed at program end and
        // holding the new input.
        var elementThatStoreUnusedVariables = new ElementThatContainsUnusedVariables(networkInput);
        data.AddElementToProgramEnd(elementThatStoreUnusedVariables);
        yield return elementThatStoreUnusedVariables;
    }
}
